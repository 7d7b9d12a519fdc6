/*
 * Stand-in for DeviceConnection.dll, the M-Bus driver and the metering device behind it, which
 * are not here. It is no device: the device's memory is a text file with one cell per line,
 * written as the device answers a cell ("8;3;1;0B;05;Primary address;0;250;5;kW;": type, lock
 * level, current lock level, column and row in hex, identifier, then the page's own fields).
 * Reads answer that line; writes put the written value into the cell and save the file.
 * Raw M-Bus frames (LLFunction, HLFunction) get no answer. Built into libDeviceConnection.so,
 * which Mono loads for DeviceConnection.dll.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define MAX_CELLS 1024
#define MAX_LINE 256

#define ERROR_OPEN 13001
#define ERROR_NO_ANSWER 13007

static char s_File[1024];
static char s_Cells[MAX_CELLS][MAX_LINE];
static int s_CellCount = -1;
static int s_Logger = 0;
static char s_LastError[MAX_LINE] = "No Error";

static void setError(int *error, int code, const char *text, int column, int row)
{
    *error = code;
    snprintf(s_LastError, sizeof(s_LastError), text, column, row);
    if (s_Logger)
        fprintf(stderr, "DeviceConnection: %s\n", s_LastError);
}

static int findCell(int column, int row)
{
    int i;
    for (i = 0; i < s_CellCount; i++)
    {
        char *field = s_Cells[i];
        int n;
        int c = -1;
        int r = -1;
        /* Column and row are fields 3 and 4. */
        for (n = 0; n < 5 && field; n++)
        {
            if (3 == n)
                c = (int)strtol(field, NULL, 16);
            if (4 == n)
                r = (int)strtol(field, NULL, 16);
            field = strchr(field, ';');
            if (field)
                field++;
        }
        if (c == column && r == row)
            return i;
    }
    return -1;
}

static int saveCells(void)
{
    FILE *file = fopen(s_File, "wb");
    int i;
    if (!file)
        return 0;
    for (i = 0; i < s_CellCount; i++)
        fprintf(file, "%s\n", s_Cells[i]);
    fclose(file);
    return 1;
}

void initConnection(int *error, int category, int type, const char *deviceName, int baudRate, int primaryAddress, int secondaryAddress)
{
    FILE *file = deviceName ? fopen(deviceName, "rb") : NULL;
    char line[MAX_LINE];
    *error = 0;
    s_CellCount = -1;
    if (!file)
    {
        setError(error, ERROR_OPEN, "Cannot open the device memory file.", 0, 0);
        return;
    }
    snprintf(s_File, sizeof(s_File), "%s", deviceName);
    s_CellCount = 0;
    while (s_CellCount < MAX_CELLS && fgets(line, sizeof(line), file))
    {
        line[strcspn(line, "\r\n")] = 0;
        if (line[0])
            strcpy(s_Cells[s_CellCount++], line);
    }
    fclose(file);
    if (s_Logger)
        fprintf(stderr, "DeviceConnection: opened %s with %d cells\n", s_File, s_CellCount);
}

void closeConnection(int *error)
{
    *error = 0;
    s_CellCount = -1;
}

void LLFunction(int *error, unsigned char *answer, unsigned char command, const unsigned char *data, int dataLength)
{
    setError(error, ERROR_NO_ANSWER, "No answer to the raw M-Bus command.", 0, 0);
}

void HLFunction(int *error, int *answerLength, unsigned char *answer, const unsigned char *command, int commandLength, int doREQ_UD2, int getDataOnly)
{
    *answerLength = 0;
    setError(error, ERROR_NO_ANSWER, "No answer to the raw M-Bus command.", 0, 0);
}

void getLastErrorMessage(char *message)
{
    strcpy(message, s_LastError);
}

void enableLogger(int enable)
{
    s_Logger = enable;
}

void LL_Read(int *error, char *answer, int column, int row)
{
    int i = findCell(column, row);
    *error = 0;
    if (i < 0)
    {
        setError(error, ERROR_NO_ANSWER, "No cell at column %X, row %X.", column, row);
        return;
    }
    strcpy(answer, s_Cells[i]);
    if (s_Logger)
        fprintf(stderr, "DeviceConnection: read %s\n", answer);
}

void LL_Write(int *error, int column, int row, const char *data, int dataLength)
{
    int i = findCell(column, row);
    int valueField = -1;
    char value[MAX_LINE];
    char cell[MAX_LINE];
    char *field;
    int n;
    *error = 0;
    if (0 <= i)
    {
        /* The value is field 8 of index, nummer, float, list and layer cells, and field 6 of
           counter, datum and zeit cells. */
        if (strchr("386B2", s_Cells[i][0]))
            valueField = 8;
        else if (strchr("459", s_Cells[i][0]))
            valueField = 6;
    }
    if (valueField < 0 || dataLength <= 0 || MAX_LINE <= dataLength)
    {
        setError(error, ERROR_NO_ANSWER, "No writable cell at column %X, row %X.", column, row);
        return;
    }
    memcpy(value, data, dataLength);
    value[dataLength] = 0;
    value[strcspn(value, ";")] = 0;

    /* The cell is rebuilt with the new value in place of the old one. */
    field = s_Cells[i];
    for (n = 0; n < valueField && field; n++)
    {
        field = strchr(field, ';');
        if (field)
            field++;
    }
    if (!field)
    {
        setError(error, ERROR_NO_ANSWER, "No value field in the cell at column %X, row %X.", column, row);
        return;
    }
    snprintf(cell, sizeof(cell), "%.*s%s%s", (int)(field - s_Cells[i]), s_Cells[i], value, strchr(field, ';') ? strchr(field, ';') : ";");
    strcpy(s_Cells[i], cell);
    saveCells();
    if (s_Logger)
        fprintf(stderr, "DeviceConnection: wrote %s\n", cell);
}

void LLRead(int *error, char *answer, int matrix, int channel, int column, int row)
{
    LL_Read(error, answer, column, row);
}

void LLWrite(int *error, int channel, int column, int row, const char *data, int dataLength)
{
    LL_Write(error, column, row, data, dataLength);
}

/* M-Bus data type G: day in bits 0-4 and the low year bits in 5-7 of the first byte, month in
   bits 0-3 and the high year bits in 4-7 of the second. */
void getDateInMBusTypeG(unsigned char *date, int year, int month, int day)
{
    year %= 100;
    date[0] = (unsigned char)((day & 0x1F) | ((year & 0x07) << 5));
    date[1] = (unsigned char)((month & 0x0F) | ((year & 0x78) << 1));
}

/* M-Bus data type F: minute, hour with the summer time bit, then the type G date. */
void getDateInMBusTypeF(unsigned char *date, int year, int month, int day, int hour, int minute, int daylightSaving)
{
    date[0] = (unsigned char)(minute & 0x3F);
    date[1] = (unsigned char)((hour & 0x1F) | (daylightSaving ? 0x80 : 0));
    getDateInMBusTypeG(date + 2, year, month, day);
}
