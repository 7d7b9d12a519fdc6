
const unsigned char TXT_INFO[] = "Heat meter\0";
const unsigned char TXT_POWER[] = "Max power\0";
const unsigned char TXT_FLOW[] = "Flow limit\0";
const unsigned char TXT_MODE[] = "Mode\0";
const unsigned char TXT_OFF[] = "Off\0";
const unsigned char TXT_ON[] = "On\0";
const unsigned char TXT_NAME[] = "Name\0";
const unsigned char TXT_VELNEFEN[] = "Velnefen\0";
