// Goes once through the jobs and prints each result.
using static System.Console;
using static I8124_DotNET.I8124SDK;

// Opens the first card the driver reports and sets its master MAC ID and baud rate. It then
// searches the bus and adds every device found, each with one I/O connection. After listing the
// scan list, it starts all devices and exchanges output, input, attribute and explicit-message
// data with the device in the second scan-list row, then stops and closes the card. n is reused as
// the row or byte count that each call writes back, and d is the one buffer every read fills.
byte total = 0; var slots = new byte[8]; ushort n = 0;
byte[] mac = new byte[64], type = new byte[64], d = new byte[64];
ushort[] inLen = new ushort[64], outLen = new ushort[64], epr = new ushort[64];
// Prints the call name, its result code and the first len bytes of d in hex; len defaults to 0, so
// calls that fill no buffer print an empty hex part.
void P(string call, uint r, int len = 0) => WriteLine($"{call}: {r} {System.Convert.ToHexString(d, 0, len)}");

P("TotalI8124Module", I8124_TotalI8124Module(ref total, slots));
// Only the first reported slot is used, and every later call addresses it.
byte s = slots[0];
WriteLine($"{total} card, slot {s}, driver version {I8124_GetDLLVersion():X}");
P("ActiveModule", I8124_ActiveModule(s));
WriteLine($"firmware version {I8124_GetFirmwareVersion(s):X}");
P("SetMasterMACID", I8124_SetMasterMACID(s, 0));
P("SetBaudRate", I8124_SetBaudRate(s, 2));
WriteLine($"master MAC ID {I8124_GetMasterMACID(s)}, baud rate {I8124_GetBaudRate(s)}");
P("SearchAllDevices", I8124_SearchAllDevices(s));
P("GetSearchedDevices", I8124_GetSearchedDevices(s, ref n, mac, type, inLen, outLen));
// f takes n as returned by the search, so the loop adds exactly the devices that search reported.
for (int i = 0, f = n; i < f; i++)
{
    WriteLine($"found MAC {mac[i]}, type {type[i]}, in {inLen[i]}, out {outLen[i]}");
    P("AddDevice", I8124_AddDevice(s, mac[i], 2500));
    P("AddIOConnection", I8124_AddIOConnection(s, mac[i], type[i], inLen[i], outLen[i], 100));
}
P("GetScanList", I8124_GetScanList(s, ref n, mac, type, inLen, outLen, epr));
for (int i = 0; i < n; i++) WriteLine($"MAC {mac[i]}, type {type[i]}, in {inLen[i]}, out {outLen[i]}, EPR {epr[i]}");
P("StartAllDevice", I8124_StartAllDevice(s));
// These come from the second row that GetScanList just wrote into mac and type.
byte m = mac[1], t = type[1];
WriteLine($"slave status {I8124_GetSlaveStatus(s, m)}, master status {I8124_GetMasterStatus(s)}");
P("WriteOutputData", I8124_WriteOutputData(s, m, t, 4, new byte[] { 1, 2, 3, 4 }));
// Arguments are evaluated left to right, so the call sets n before n is read as the byte count to
// print.
P("ReadbackOutputData", I8124_ReadbackOutputData(s, m, t, ref n, d), n);
P("ReadInputData", I8124_ReadInputData(s, m, t, ref n, d), n);
P("ReadInputArea", I8124_ReadInputArea(s, 0, 8, d), 8);
P("SetAttribute", I8124_SetAttribute(s, m, 1, 1, 3, 2, new byte[] { 0x34, 0x12 }));
P("GetAttribute", I8124_GetAttribute(s, m, 1, 1, 3));
P("GetAttributeValue", I8124_GetAttributeValue(s, m, ref n, d), n);
P("SendExplicitMSG Get_Attribute_Single", I8124_SendExplicitMSG(s, m, 0x0E, 1, 1, 1, new byte[] { 3 }));
P("IsExplicitMSGRespOK", I8124_IsExplicitMSGRespOK(s, m));
P("GetExplicitMSGRespValue", I8124_GetExplicitMSGRespValue(s, m, ref n, d), n);
P("StopAllDevice", I8124_StopAllDevice(s));
P("CloseModule", I8124_CloseModule(s));
