/*
 * Declares the native entry points of the fieldbus master card driver so that managed code can
 * call them through Platform Invoke. The class holds no state, and each method goes straight to a
 * function exported by I8124_eVC.dll and returns its uint result unchanged. All methods except the
 * DLL version and module count queries take a slot byte that picks the card. Results come back
 * through ref lengths or through arrays the caller allocates, which the marshaller pins and passes
 * as pointers. Nothing here checks array lengths against the counts passed alongside them.
 */
using System;
using System.Runtime.InteropServices;    
namespace I8124_DotNET
{
    /// <summary>
    /// Has only static extern methods. The DLL is looked up by name at the first call, not when the
    /// class loads, so a missing DLL raises DllNotFoundException only then, and a missing export
    /// raises EntryPointNotFoundException.
    /// </summary>
    public class I8124SDK
    {
        /// <summary>
        /// TotalModules goes by reference so the driver can write the count into the caller's
        /// variable. SlotNoList must already be long enough for every slot the driver writes,
        /// because only a pointer to it is passed.
        /// </summary>
        [DllImport("I8124_eVC.dll")]
        public static extern uint I8124_TotalI8124Module(ref byte TotalModules, [In, Out] byte[] SlotNoList);

        /// <summary>
        /// Byte and byte are both System.Byte, so this has the same native shape as the other
        /// single-slot calls.
        /// </summary>
        [DllImport("I8124_eVC.dll")]
        public static extern uint I8124_ActiveModule(Byte cSlot);  

        [DllImport("I8124_eVC.dll")]
        public static extern uint I8124_CloseModule(byte cSlot);     

        /// <summary>
        /// One of only two methods here with no slot parameter.
        /// </summary>
        [DllImport("I8124_eVC.dll")]
        public static extern uint I8124_GetDLLVersion();    

        [DllImport("I8124_eVC.dll")]
        public static extern uint I8124_GetFirmwareVersion(byte cSlot);
   
        [DllImport("I8124_eVC.dll")]
        public static extern uint I8124_ResetFirmware(byte cSlot);

        [DllImport("I8124_eVC.dll")]
        public static extern uint I8124_GetMasterMACID(byte cSlot);   

        [DllImport("I8124_eVC.dll")]
        public static extern uint I8124_SetMasterMACID(byte cSlot, byte MasterMACID);  

        [DllImport("I8124_eVC.dll")]
        public static extern uint I8124_GetBaudRate(byte cSlot);

        [DllImport("I8124_eVC.dll")]
        public static extern uint I8124_SetBaudRate(byte cSlot, byte BaudRate);       

        [DllImport("I8124_eVC.dll")]
        public static extern uint I8124_GetMasterStatus(byte cSlot);

        [DllImport("I8124_eVC.dll")]
        public static extern uint I8124_GetSlaveStatus(byte cSlot, byte DesMACID);

        [DllImport("I8124_eVC.dll")]
        public static extern uint I8124_StartDevice(byte cSlot, byte DesMACID);

        [DllImport("I8124_eVC.dll")]
        public static extern uint I8124_StopDevice(byte cSlot, byte DesMACID);   

        [DllImport("I8124_eVC.dll")]
        public static extern uint I8124_StartAllDevice(byte cSlot);  

        [DllImport("I8124_eVC.dll")]
        public static extern uint I8124_StopAllDevice(byte cSlot);  

        /// <summary>
        /// Explicit_EPR is passed by value as a 16-bit unsigned number.
        /// </summary>
        [DllImport("I8124_eVC.dll")]
        public static extern uint I8124_AddDevice(byte cSlot, byte DesMACID, ushort Explicit_EPR);
  
        [DllImport("I8124_eVC.dll")]
        public static extern uint I8124_RemoveDevice(byte cSlot, byte DesMACID);         

        /// <summary>
        /// The same ConType byte also appears in RemoveIOConnection and in the I/O data read, write
        /// and readback calls, which take it after the slave's DesMACID.
        /// </summary>
        [DllImport("I8124_eVC.dll")]
        public static extern uint I8124_AddIOConnection(byte cSlot, byte DesMACID, byte ConType, ushort DeviceInputLen, ushort DeviceOutputLen, ushort EPR);
      
        [DllImport("I8124_eVC.dll")]
        public static extern uint I8124_RemoveIOConnection(byte cSlot, byte DesMACID, byte ConType);

        [DllImport("I8124_eVC.dll")]
        public static extern uint I8124_GetAttribute(byte cSlot, byte DesMACID, byte ClassID, byte InstanceID, byte AttributeID);

        /// <summary>
        /// Widens ClassID and InstanceID from byte to 16 bits, while AttributeID stays a byte.
        /// Otherwise this matches I8124_GetAttribute.
        /// </summary>
        [DllImport("I8124_eVC.dll")]
        public static extern uint I8124_GetAttributeW(byte cSlot, byte DesMACID, UInt16 ClassID, UInt16 InstanceID, byte AttributeID);

        [DllImport("I8124_eVC.dll")]
        public static extern uint I8124_IsGetAttributeOK(byte cSlot, byte DesMACID);
 
        /// <summary>
        /// DataLen goes in with the caller's value, and whatever the driver writes to it comes
        /// back. DATA is written through its pinned pointer, so it must hold as many bytes as the
        /// driver returns.
        /// </summary>
        [DllImport("I8124_eVC.dll")]
        public static extern uint I8124_GetAttributeValue(byte cSlot, byte DesMACID, ref ushort  DataLen, [In, Out] byte[] DATA);    

        /// <summary>
        /// DataLen here is by value and is never updated. The marshaller does not compare it with
        /// DATA.Length.
        /// </summary>
        [DllImport("I8124_eVC.dll")]
        public static extern uint I8124_SetAttribute(byte cSlot, byte DesMACID, Byte ClassID, Byte InstanceID, Byte AttributeID, ushort  DataLen, [In, Out] byte[] DATA);
       
        [DllImport("I8124_eVC.dll")]
        public static extern uint I8124_SetAttributeW(byte cSlot, byte DesMACID, ushort ClassID, ushort InstanceID, byte AttributeID, ushort  DataLen, [In, Out] byte[] DATA);
 
        [DllImport("I8124_eVC.dll")]
        public static extern uint I8124_IsSetAttributeOK(byte cSlot, byte DesMACID);

        [DllImport("I8124_eVC.dll")]
        public static extern uint I8124_ClearAllConfig(byte cSlot);          

        [DllImport("I8124_eVC.dll")]
        public static extern uint I8124_SearchAllDevices(byte cSlot);
      
        /// <summary>
        /// ListCount goes separately from DesMACIDList. An array shorter than ListCount is not
        /// caught on the managed side.
        /// </summary>
        [DllImport("I8124_eVC.dll")]
        public static extern uint I8124_SearchSpecificDevice(byte cSlot, ushort ListCount, [In, Out] byte[] DesMACIDList);

        [DllImport("I8124_eVC.dll")]
        public static extern uint I8124_IsSearchOK(byte cSlot);       

        /// <summary>
        /// Takes four parallel arrays that the driver fills index by index, plus TotalDevices by
        /// reference. Each array must be long enough for the largest count the driver can report.
        /// </summary>
        [DllImport("I8124_eVC.dll")]
        public static extern uint I8124_GetSearchedDevices(byte cSlot, ref ushort TotalDevices, [In, Out] byte[] DesMACID, [In, Out] byte[] Type, [In, Out] ushort[] DeviceInputLen, [In, Out] ushort[] DeviceOutputLen);
 
        /// <summary>
        /// Works like I8124_GetSearchedDevices but for one DesMACID. ListCount is by reference and
        /// the four per-connection arrays are filled in parallel.
        /// </summary>
        [DllImport("I8124_eVC.dll")]
        public static extern uint I8124_GetDeviceInfoFromScanList(byte cSlot, byte DesMACID, ref ushort ListCount, [In, Out] byte[] ConnectionTypeList, [In, Out] ushort[] InputDataLenList, [In, Out] ushort[] OutputDataLenList, [In, Out] ushort[] EPRList);

        [DllImport("I8124_eVC.dll")]
        public static extern uint I8124_GetScanList(byte cSlot, ref ushort TotalDevices, [In, Out] byte[] DesMACIDList, [In, Out] byte[] ConnectionTypeList, [In, Out] ushort[] InputDataLenList, [In, Out] ushort[] OutputDataLenList, [In, Out] ushort[] EPR_List);

        /// <summary>
        /// Has the same array set as I8124_GetScanList, but ListCount is by value, so the arrays
        /// supply data rather than receive it.
        /// </summary>
        [DllImport("I8124_eVC.dll")]
        public static extern uint I8124_ImportEEPROM(byte cSlot, ushort ListCount, [In, Out] byte[] DesMACIDList, [In, Out] byte[] ConnectionTypeList, [In, Out] ushort[] InputDataLenList, [In, Out] ushort[] OutputDataLenList, [In, Out] ushort[] EPR_List);

        /// <summary>
        /// IOLen is by reference, so the length the driver reports replaces the caller's value
        /// after the call.
        /// </summary>
        [DllImport("I8124_eVC.dll")]
        public static extern uint I8124_ReadInputData(byte cSlot, byte DesMACID, byte ConType, ref ushort IOLen, [In, Out] byte[] IODATA);

        /// <summary>
        /// IOLen is by value here, unlike in the read and readback calls.
        /// </summary>
        [DllImport("I8124_eVC.dll")]
        public static extern uint I8124_WriteOutputData(byte cSlot, byte DesMACID, byte ConType, ushort IOLen, [In, Out] byte[] IODATA);
   
        [DllImport("I8124_eVC.dll")]
        public static extern uint I8124_SendExplicitMSG(byte cSlot, byte DesMACID, byte ServiceID, byte ClassID, byte InstanceID, ushort DataLen, [In, Out] byte[] DATA);

        [DllImport("I8124_eVC.dll")]
        public static extern uint I8124_SendExplicitMSG_W(byte cSlot, byte DesMACID, byte ServiceID, ushort ClassID, ushort InstanceID, ushort DataLen, [In, Out] byte[] DATA);

        [DllImport("I8124_eVC.dll")]
        public static extern uint I8124_IsExplicitMSGRespOK(byte cSlot, byte DesMACID);

        [DllImport("I8124_eVC.dll")]
        public static extern uint I8124_GetExplicitMSGRespValue(byte cSlot, byte DesMACID, ref ushort DataLen, [In, Out] byte[] DATA);

        [DllImport("I8124_eVC.dll")]
        public static extern uint I8124_ReadbackOutputData(byte cSlot, byte DesMACID, byte ConType, ref ushort IOLen, [In, Out] byte[] IODATA);

        /// <summary>
        /// Offset and DataLen are plain 16-bit values. DataArray is sized by the caller and
        /// receives the bytes read.
        /// </summary>
        [DllImport("I8124_eVC.dll")]
        public static extern uint I8124_ReadInputArea(byte cSlot, ushort Offset, ushort DataLen, [In, Out] byte[] DataArray);

        [DllImport("I8124_eVC.dll")]
        public static extern uint I8124_WriteOutputArea(byte cSlot, ushort Offset, ushort DataLen, [In, Out] byte[] DataArray);

        /// <summary>
        /// Has the same shape as I8124_ReadInputArea, with DataArray receiving the bytes.
        /// </summary>
        [DllImport("I8124_eVC.dll")]
        public static extern uint I8124_ReadbackOutputArea(byte cSlot, ushort Offset, ushort DataLen, [In, Out] byte[] DataArray);
 
    }
}
