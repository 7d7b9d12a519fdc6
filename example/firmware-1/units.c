
const unsigned char PRE_NONE[] = "\0";
const unsigned char UNIT_KW[] = "kW\0";
const unsigned char UNIT_M3H[] = "m3/h\0";
const einheit_typ einheit[ANZAHL_EINHEIT] = { { EH_KW, 3, 1.0, 0.0, 0x2B, 0x00, &PRE_NONE[0], &UNIT_KW[0] }, { EH_M3H, 3, 1.0, 0.0, 0x3B, 0x00, &PRE_NONE[0], &UNIT_M3H[0] }, };
