
const info_typ PAGE_INFO = { 0, TXT_INFO };
const nummer_typ PAGE_POWER = { LEVEL_SERVICE, TXT_POWER, 0, LIM_POWER_MAX, 25, UNIT_KW };
const float_typ PAGE_FLOW = { 4, TXT_FLOW, 0.5, 12.5, 1.5, UNIT_M3H };
const list_typ PAGE_MODE = { 2, TXT_MODE, LIST_MODE, 1 };
const text_typ PAGE_NAME = { 1, TXT_NAME, TXT_VELNEFEN };

const menu_typ matrix[2][3] = {
    { {&PAGE_INFO}, {&PAGE_POWER}, {&PAGE_FLOW}, },
    { {&PAGE_MODE}, {&PAGE_NONE}, {&PAGE_NAME}, },
};
