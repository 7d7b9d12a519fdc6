
const unsigned char TXT_INFO[] = "Heat meter";
const unsigned char TXT_POWER[] = "Max power";
const unsigned char TXT_FLOW[] = "Flow limit";
const unsigned char TXT_MODE[] = "Mode";
const unsigned char TXT_OFF[] = "Off";
const unsigned char TXT_ON[] = "On";
const unsigned char TXT_NAME[] = "Name";
const unsigned char TXT_VELNEFEN[] = "Velnefen";
const list_typ LIST_MODE[] = { &TXT_OFF[0], &TXT_ON[0] };
