
#define LIM_POWER_MAX  500
#define LEVEL_SERVICE  3
