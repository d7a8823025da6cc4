// One test a job, answered by the stand-in of stubs/, whose state is one per process.
using System.Linq;
using Xunit;
using static I8124_DotNET.I8124SDK;
namespace I8124_DotNET.Tests
{
    /// <summary>
    /// Each fact drives the SDK on card slot 1, and every check goes through Ok, which expects 0,
    /// or Refused, which accepts any code from 1000 up. xUnit builds a new instance for every fact,
    /// so the constructor resets the card before each test. It activates the slot, stops all
    /// devices and clears the configuration, so each fact starts from an empty scan list and
    /// stopped slaves. The facts build scan lists with AddDevice and AddIOConnection, then check
    /// searching, start and stop status, I/O data by connection or by area offset, attributes and
    /// explicit messages. The instance arrays are reused as output buffers, and n receives each
    /// call's count.
    /// </summary>
    public class I8124SDKTests
    {
        const byte S = 1;
        const byte Poll = 1, ChangeOfState = 3;

        static void Ok(uint result) { Assert.Equal(0u, result); }
        /// <summary>
        /// A code from 1 to 999 fails both Ok and Refused.
        /// </summary>
        static void Refused(uint result) { Assert.InRange(result, 1000u, uint.MaxValue); }

        /// <summary>
        /// buf holds 16 bytes, which covers the 8-byte connections used below.
        /// </summary>
        byte[] mac = new byte[64], type = new byte[64], buf = new byte[16];
        ushort[] inLen = new ushort[64], outLen = new ushort[64], epr = new ushort[64];
        ushort n;

        public I8124SDKTests()
        {
            Ok(I8124_ActiveModule(S));
            Ok(I8124_StopAllDevice(S));
            Ok(I8124_ClearAllConfig(S));
        }

        [Fact]
        public void FindsCardAndDriverVersion()
        {
            byte total = 0; var slots = new byte[8];
            Ok(I8124_TotalI8124Module(ref total, slots));
            Assert.Equal(1, total);
            Assert.Equal(S, slots[0]);
            Assert.InRange(I8124_GetDLLVersion(), 1u, 999u);
        }

        [Fact]
        public void OpensInspectsAndClosesCard()
        {
            // Only slot 1 exists, so opening slot 2 is refused.
            Refused(I8124_ActiveModule(2));
            Assert.InRange(I8124_GetFirmwareVersion(S), 1u, 999u);
            Ok(I8124_ResetFirmware(S));
            Ok(I8124_CloseModule(S));
            // After CloseModule, queries on the slot are refused until ActiveModule runs again,
            // which the next constructor does.
            Refused(I8124_GetFirmwareVersion(S));
        }

        [Fact]
        public void SetsMasterMacIdAndBaudRate()
        {
            Ok(I8124_SetMasterMACID(S, 63));
            Ok(I8124_SetBaudRate(S, 2));
            // MAC ID 63 is accepted and 64 is refused, and baud setting 2 is accepted and 3
            // refused; the refused calls leave the stored values as the next two asserts show.
            Refused(I8124_SetMasterMACID(S, 64));
            Refused(I8124_SetBaudRate(S, 3));
            Assert.Equal(63u, I8124_GetMasterMACID(S));
            Assert.Equal(2u, I8124_GetBaudRate(S));
            // A slave cannot take the master's own MAC ID, 63.
            Refused(I8124_AddDevice(S, 63, 100));
        }

        [Fact]
        public void ConfiguresScanList()
        {
            Ok(I8124_AddDevice(S, 1, 100));
            Ok(I8124_AddIOConnection(S, 1, Poll, 4, 4, 50));
            Ok(I8124_AddDevice(S, 5, 200));
            Ok(I8124_AddIOConnection(S, 5, Poll, 8, 8, 50));
            Ok(I8124_AddIOConnection(S, 5, ChangeOfState, 2, 1, 60));
            // A second AddDevice for the same MAC, a repeated connection type and a connection for
            // an unadded device are all refused.
            Refused(I8124_AddDevice(S, 1, 100));
            Refused(I8124_AddIOConnection(S, 5, Poll, 8, 8, 50));
            Refused(I8124_AddIOConnection(S, 7, Poll, 8, 8, 50));

            // The device's own row comes first with type 0, lengths 0 and its AddDevice value 200,
            // then its connections in the order added: inLen 0,8,2, outLen 0,8,1, epr 200,50,60.
            Ok(I8124_GetDeviceInfoFromScanList(S, 5, ref n, type, inLen, outLen, epr));
            Assert.Equal(3, n);
            Assert.Equal(new byte[] { 0, Poll, ChangeOfState }, type[..3]);
            Assert.Equal(new ushort[] { 0, 8, 2, 0, 8, 1, 200, 50, 60 }, inLen[..3].Concat(outLen[..3]).Concat(epr[..3]).ToArray());
            Refused(I8124_GetDeviceInfoFromScanList(S, 7, ref n, type, inLen, outLen, epr));

            Ok(I8124_GetScanList(S, ref n, mac, type, inLen, outLen, epr));
            // Five rows: device 1 plus its Poll connection, and device 5 plus its two connections.
            Assert.Equal(5, n);
            Assert.Equal(new byte[] { 1, 1, 5, 5, 5, 0, Poll, 0, Poll, ChangeOfState }, mac[..5].Concat(type[..5]).ToArray());
            var before = new object[] { mac[..n], type[..n], inLen[..n], outLen[..n], epr[..n] };
            // Importing the list just read and reading it back yields identical rows.
            Ok(I8124_ImportEEPROM(S, n, mac, type, inLen, outLen, epr));
            Ok(I8124_GetScanList(S, ref n, mac, type, inLen, outLen, epr));
            Assert.Equal(before, new object[] { mac[..n], type[..n], inLen[..n], outLen[..n], epr[..n] });

            Ok(I8124_RemoveIOConnection(S, 5, ChangeOfState));
            // The connection is already gone, so removing it a second time is refused.
            Refused(I8124_RemoveIOConnection(S, 5, ChangeOfState));
            // Removing a device also drops its connection rows, leaving device 5's own row and its
            // Poll row.
            Ok(I8124_RemoveDevice(S, 1));
            Ok(I8124_GetScanList(S, ref n, mac, type, inLen, outLen, epr));
            Assert.Equal(new byte[] { 5, 5, 0, Poll }, mac[..n].Concat(type[..n]).ToArray());
        }

        [Fact]
        public void SearchesBus()
        {
            Ok(I8124_SearchAllDevices(S));
            Ok(I8124_IsSearchOK(S));
            Ok(I8124_GetSearchedDevices(S, ref n, mac, type, inLen, outLen));
            // A full search reports MACs 1, 2, 5 and 9 in ascending order.
            Assert.Equal(new byte[] { 1, 2, 5, 9 }, mac[..n]);
            // Of the two MACs asked for, only 5 answers, since 7 is not on the bus.
            Ok(I8124_SearchSpecificDevice(S, 2, new byte[] { 5, 7 }));
            Ok(I8124_GetSearchedDevices(S, ref n, mac, type, inLen, outLen));
            Assert.Equal(1, n);
            Assert.Equal("5 1 8 8", $"{mac[0]} {type[0]} {inLen[0]} {outLen[0]}");
            Refused(I8124_SearchSpecificDevice(S, 1, new byte[] { 64 }));
        }

        [Fact]
        public void StartsAndStopsSlaves()
        {
            Ok(I8124_AddDevice(S, 1, 100));
            Ok(I8124_AddDevice(S, 7, 100));
            // MAC 7 is in the scan list but not on the bus, and 2 is on the bus but not listed, so
            // both starts are refused.
            Refused(I8124_StartDevice(S, 7));
            Refused(I8124_StartDevice(S, 2));
            Refused(I8124_StartAllDevice(S));
            // Although StartAllDevice returns a refusal, device 1 is left running and the master
            // reports 1.
            Assert.Equal((1u, 0u, 1u), (I8124_GetSlaveStatus(S, 1), I8124_GetSlaveStatus(S, 7), I8124_GetMasterStatus(S)));
            Refused(I8124_GetSlaveStatus(S, 2));
            Ok(I8124_StopDevice(S, 1));
            // Stopping the only running slave returns the master status to 0.
            Assert.Equal((0u, 0u), (I8124_GetSlaveStatus(S, 1), I8124_GetMasterStatus(S)));
            Ok(I8124_StartDevice(S, 1));
            Ok(I8124_StopAllDevice(S));
            Assert.Equal((0u, 0u), (I8124_GetSlaveStatus(S, 1), I8124_GetMasterStatus(S)));
        }

        /// <summary>
        /// Device 1's 4 bytes come first in the areas, so device 5's 8 bytes start at offset 4.
        /// </summary>
        static void AddPolled()
        {
            Ok(I8124_AddDevice(S, 1, 100));
            Ok(I8124_AddIOConnection(S, 1, Poll, 4, 4, 50));
            Ok(I8124_AddDevice(S, 5, 100));
            Ok(I8124_AddIOConnection(S, 5, Poll, 8, 8, 50));
        }

        [Fact]
        public void ExchangesIODataPerConnection()
        {
            AddPolled();
            byte[] data = { 1, 2, 3, 4, 5, 6, 7, 8 };
            Ok(I8124_WriteOutputData(S, 5, Poll, 8, data));
            // A length of 4 does not match the 8-byte connection.
            Refused(I8124_WriteOutputData(S, 5, Poll, 4, data));
            Ok(I8124_ReadbackOutputData(S, 5, Poll, ref n, buf));
            Assert.Equal(data, buf[..n]);
            // Input cannot be read until the device is started.
            Refused(I8124_ReadInputData(S, 5, Poll, ref n, buf));
            Ok(I8124_StartDevice(S, 5));
            // A fresh buffer makes sure the match comes from ReadInputData and not from the bytes
            // left by the readback; the input equals the output written earlier.
            Ok(I8124_ReadInputData(S, 5, Poll, ref n, buf = new byte[16]));
            Assert.Equal(data, buf[..n]);
        }

        [Fact]
        public void ExchangesIODataThroughAreas()
        {
            AddPolled();
            byte[] data = { 9, 8, 7, 6, 5, 4, 3, 2 };
            // Writing 8 bytes at offset 4 fills exactly device 5's connection, as the readback
            // shows.
            Ok(I8124_WriteOutputArea(S, 4, 8, data));
            Ok(I8124_ReadbackOutputData(S, 5, Poll, ref n, buf));
            Assert.Equal(data, buf[..n]);
            Ok(I8124_ReadbackOutputArea(S, 4, 8, buf = new byte[8]));
            Assert.Equal(data, buf);
            Ok(I8124_StartDevice(S, 5));
            Ok(I8124_ReadInputArea(S, 4, 8, buf = new byte[8]));
            Assert.Equal(data, buf);
            // Reading 8 bytes from offset 510 is refused.
            Refused(I8124_ReadInputArea(S, 510, 8, buf));
        }

        [Fact]
        public void SetsAndGetsAttributes()
        {
            Ok(I8124_AddDevice(S, 1, 100));
            // Attribute access is refused until the slave is started.
            Refused(I8124_SetAttribute(S, 1, 4, 1, 3, 2, new byte[] { 0x34, 0x12 }));
            Ok(I8124_StartDevice(S, 1));
            Ok(I8124_SetAttribute(S, 1, 4, 1, 3, 2, new byte[] { 0x34, 0x12 }));
            Ok(I8124_IsSetAttributeOK(S, 1));
            Ok(I8124_GetAttributeW(S, 1, 4, 1, 3));
            Ok(I8124_IsGetAttributeOK(S, 1));
            Ok(I8124_GetAttributeValue(S, 1, ref n, buf));
            Assert.Equal(new byte[] { 0x34, 0x12 }, buf[..n]);
            Ok(I8124_SetAttributeW(S, 1, 4, 1, 4, 1, new byte[] { 0x55 }));
            Ok(I8124_GetAttribute(S, 1, 4, 1, 4));
            Ok(I8124_GetAttributeValue(S, 1, ref n, buf));
            Assert.Equal(new byte[] { 0x55 }, buf[..n]);
            // Changing the fourth argument to 2 targets an attribute never set; the request
            // returns 0, and only IsGetAttributeOK reports the refusal.
            Ok(I8124_GetAttribute(S, 1, 4, 2, 3));
            Refused(I8124_IsGetAttributeOK(S, 1));
        }

        [Fact]
        public void SendsExplicitMessages()
        {
            Ok(I8124_AddDevice(S, 1, 100));
            Ok(I8124_StartDevice(S, 1));
            // Service 0x10 stores the two bytes after the leading 7, and service 0x0E with just 7
            // returns them.
            Ok(I8124_SendExplicitMSG(S, 1, 0x10, 1, 1, 3, new byte[] { 7, 0xAB, 0xCD }));
            Ok(I8124_IsExplicitMSGRespOK(S, 1));
            Ok(I8124_SendExplicitMSG_W(S, 1, 0x0E, 1, 1, 1, new byte[] { 7 }));
            Ok(I8124_IsExplicitMSGRespOK(S, 1));
            Ok(I8124_GetExplicitMSGRespValue(S, 1, ref n, buf));
            Assert.Equal(new byte[] { 0xAB, 0xCD }, buf[..n]);
            // Service 0x4B is sent without error, but its response check is refused.
            Ok(I8124_SendExplicitMSG(S, 1, 0x4B, 1, 1, 1, new byte[] { 7 }));
            Refused(I8124_IsExplicitMSGRespOK(S, 1));
        }
    }
}
