
const unsigned char UNIT_KW[] = "kW\0";
const unsigned char UNIT_M3H[] = "m3/h\0";
const textlisten_typ LIST_MODE[] = { &TXT_OFF[0], &TXT_ON[0] };
