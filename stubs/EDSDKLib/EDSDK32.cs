// Stand-in for the Canon camera SDK's 32-bit calls (EDSDKLib32.EDSDK32), the calls the proxy makes
// when no outside proxy is given: each goes to the same stand-in camera as EDSDKLib.EDSDK; what the
// stand-in camera can't do answers EDS_ERR_NOT_SUPPORTED.
using System;
using System.Runtime.InteropServices;
using EDSDKLib;

namespace EDSDKLib32
{
    public static class EDSDK32
    {
        /// <summary>Writes the property into outPropertyData (a uint, an EdsTime or an ANSI string, by the property).</summary>
        public static uint EdsGetPropertyData(IntPtr inRef, uint inPropertyID, int inParam, int inPropertySize, IntPtr outPropertyData)
        {
            EDSDK.EdsDataType type; int size;
            var err = EDSDK.EdsGetPropertySize(inRef, inPropertyID, inParam, out type, out size);
            if (err != EDSDK.EDS_ERR_OK) return err;
            if (type == EDSDK.EdsDataType.String)
            {
                string s;
                err = EDSDK.EdsGetPropertyData(inRef, inPropertyID, inParam, out s);
                var bytes = System.Text.Encoding.ASCII.GetBytes((s ?? "") + "\0");
                Marshal.Copy(bytes, 0, outPropertyData, Math.Min(bytes.Length, inPropertySize));
                return err;
            }
            if (inPropertySize == Marshal.SizeOf(typeof(EDSDK.EdsTime)))
            {
                EDSDK.EdsTime time;
                err = EDSDK.EdsGetPropertyData(inRef, inPropertyID, inParam, out time);
                Marshal.StructureToPtr(time, outPropertyData, false);
                return err;
            }
            uint value;
            err = EDSDK.EdsGetPropertyData(inRef, inPropertyID, inParam, out value);
            Marshal.WriteInt32(outPropertyData, (int)value);
            return err;
        }
        public static uint EdsInitializeSDK() { return EDSDK.EdsInitializeSDK(); }
        public static uint EdsTerminateSDK() { return EDSDK.EdsTerminateSDK(); }
        public static uint EdsRetain(IntPtr inRef) { return EDSDK.EdsRetain(inRef); }
        public static uint EdsRelease(IntPtr inRef) { return EDSDK.EdsRelease(inRef); }
        public static uint EdsGetChildCount(IntPtr inRef, out int outCount) { return EDSDK.EdsGetChildCount(inRef, out outCount); }
        public static uint EdsGetChildAtIndex(IntPtr inRef, int inIndex, out IntPtr outRef) { return EDSDK.EdsGetChildAtIndex(inRef, inIndex, out outRef); }
        /// <summary>
        /// The calls that answer EDS_ERR_NOT_SUPPORTED here do nothing where the SDK would act:
        /// parent lookup, status commands, volume and file access, stream reads, writes and seeks,
        /// image decoding and progress callbacks.
        /// </summary>
        public static uint EdsGetParent(IntPtr inRef, out IntPtr outParentRef) { outParentRef = default(IntPtr); return EDSDK.EDS_ERR_NOT_SUPPORTED; }
        public static uint EdsGetPropertySize(IntPtr inRef, uint inPropertyID, Int32 inParam, out EDSDK.EdsDataType outDataType, out Int32 outSize) { return EDSDK.EdsGetPropertySize(inRef, inPropertyID, inParam, out outDataType, out outSize); }
        public static uint EdsSetPropertyData(IntPtr inRef, uint inPropertyID, Int32 inParam, Int32 inPropertySize, Object inPropertyData) { return EDSDK.EdsSetPropertyData(inRef, inPropertyID, inParam, inPropertySize, inPropertyData); }
        public static uint EdsGetPropertyDesc(IntPtr inRef, uint inPropertyID, out EDSDK.EdsPropertyDesc outPropertyDesc) { outPropertyDesc = default(EDSDK.EdsPropertyDesc); return EDSDK.EdsGetPropertyDesc(inRef, inPropertyID, ref outPropertyDesc); }
        public static uint EdsGetCameraList(out IntPtr outCameraListRef) { return EDSDK.EdsGetCameraList(out outCameraListRef); }
        public static uint EdsGetDeviceInfo(IntPtr inCameraRef, out EDSDK.EdsDeviceInfo outDeviceInfo) { return EDSDK.EdsGetDeviceInfo(inCameraRef, out outDeviceInfo); }
        public static uint EdsOpenSession(IntPtr inCameraRef) { return EDSDK.EdsOpenSession(inCameraRef); }
        public static uint EdsCloseSession(IntPtr inCameraRef) { return EDSDK.EdsCloseSession(inCameraRef); }
        public static uint EdsSendCommand(IntPtr inCameraRef, uint inCommand, Int32 inParam) { return EDSDK.EdsSendCommand(inCameraRef, inCommand, inParam); }
        public static uint EdsSendStatusCommand(IntPtr inCameraRef, uint inCameraState, Int32 inParam) { return EDSDK.EDS_ERR_NOT_SUPPORTED; }
        public static uint EdsSetCapacity(IntPtr inCameraRef, EDSDK.EdsCapacity inCapacity) { return EDSDK.EDS_ERR_NOT_SUPPORTED; }
        public static uint EdsGetVolumeInfo(IntPtr inCameraRef, out EDSDK.EdsVolumeInfo outVolumeInfo) { outVolumeInfo = default(EDSDK.EdsVolumeInfo); return EDSDK.EDS_ERR_NOT_SUPPORTED; }
        public static uint EdsFormatVolume(IntPtr inVolumeRef) { return EDSDK.EDS_ERR_NOT_SUPPORTED; }
        public static uint EdsGetDirectoryItemInfo(IntPtr inDirItemRef, out EDSDK.EdsDirectoryItemInfo outDirItemInfo) { outDirItemInfo = default(EDSDK.EdsDirectoryItemInfo); return EDSDK.EDS_ERR_NOT_SUPPORTED; }
        public static uint EdsDeleteDirectoryItem(IntPtr inDirItemRef) { return EDSDK.EDS_ERR_NOT_SUPPORTED; }
        public static uint EdsDownload(IntPtr inDirItemRef, uint inReadSize, IntPtr outStream) { return EDSDK.EDS_ERR_NOT_SUPPORTED; }
        public static uint EdsDownloadCancel(IntPtr inDirItemRef) { return EDSDK.EDS_ERR_NOT_SUPPORTED; }
        public static uint EdsDownloadComplete(IntPtr inDirItemRef) { return EDSDK.EDS_ERR_NOT_SUPPORTED; }
        public static uint EdsDownloadThumbnail(IntPtr inDirItemRef, IntPtr outStream) { return EDSDK.EDS_ERR_NOT_SUPPORTED; }
        public static uint EdsGetAttribute(IntPtr inDirItemRef, out EDSDK.EdsFileAttribute outFileAttribute) { outFileAttribute = default(EDSDK.EdsFileAttribute); return EDSDK.EDS_ERR_NOT_SUPPORTED; }
        public static uint EdsSetAttribute(IntPtr inDirItemRef, EDSDK.EdsFileAttribute inFileAttribute) { return EDSDK.EDS_ERR_NOT_SUPPORTED; }
        public static uint EdsCreateFileStream(string inFileName, EDSDK.EdsFileCreateDisposition inCreateDisposition, EDSDK.EdsAccess inDesiredAccess, out IntPtr outStream) { outStream = default(IntPtr); return EDSDK.EDS_ERR_NOT_SUPPORTED; }
        public static uint EdsCreateMemoryStream(uint inBufferSize, out IntPtr outStream) { return EDSDK.EdsCreateMemoryStream(inBufferSize, out outStream); }
        public static uint EdsCreateStreamEx(string inFileName, EDSDK.EdsFileCreateDisposition inCreateDisposition, EDSDK.EdsAccess inDesiredAccess, out IntPtr outStream) { outStream = default(IntPtr); return EDSDK.EDS_ERR_NOT_SUPPORTED; }
        public static uint EdsCreateMemoryStreamFromPointer(IntPtr inUserBuffer, uint inBufferSize, out IntPtr outStream) { outStream = default(IntPtr); return EDSDK.EDS_ERR_NOT_SUPPORTED; }
        public static uint EdsRead(IntPtr inStreamRef, uint inReadSize, IntPtr outPointer, out uint outReadSize) { outReadSize = default(uint); return EDSDK.EDS_ERR_NOT_SUPPORTED; }
        public static uint EdsWrite(IntPtr inStreamRef, uint inWriteSize, IntPtr inBuffer, out uint outWrittenSize) { outWrittenSize = default(uint); return EDSDK.EDS_ERR_NOT_SUPPORTED; }
        public static uint EdsSeek(IntPtr inStreamRef, Int32 inSeekOffset, EDSDK.EdsSeekOrigin inSeekOrigin) { return EDSDK.EDS_ERR_NOT_SUPPORTED; }
        public static uint EdsGetPosition(IntPtr inStreamRef, out uint outPosition) { outPosition = default(uint); return EDSDK.EDS_ERR_NOT_SUPPORTED; }
        public static uint EdsGetLength(IntPtr inStreamRef, out uint outLength) { return EDSDK.EdsGetLength(inStreamRef, out outLength); }
        public static uint EdsCopyData(IntPtr inStreamRef,uint inWriteSize,IntPtr outStreamRef) { return EDSDK.EDS_ERR_NOT_SUPPORTED; }
        public static uint EdsSetProgressCallback(IntPtr inRef, EDSDK.EdsProgressCallback inProgressFunc, EDSDK.EdsProgressOption inProgressOption, IntPtr inContext) { return EDSDK.EDS_ERR_NOT_SUPPORTED; }
        public static uint EdsCreateImageRef(IntPtr inStreamRef, out IntPtr outImageRef) { outImageRef = default(IntPtr); return EDSDK.EDS_ERR_NOT_SUPPORTED; }
        public static uint EdsGetImageInfo(IntPtr inImageRef, EDSDK.EdsImageSource inImageSource, out EDSDK.EdsImageInfo outImageInfo) { outImageInfo = default(EDSDK.EdsImageInfo); return EDSDK.EDS_ERR_NOT_SUPPORTED; }
        public static uint EdsGetImage(IntPtr inImageRef, EDSDK.EdsImageSource inImageSource, EDSDK.EdsTargetImageType inImageType, EDSDK.EdsRect inSrcRect, EDSDK.EdsSize inDstSize, IntPtr outStreamRef) { return EDSDK.EDS_ERR_NOT_SUPPORTED; }
        public static uint EdsSaveImage(IntPtr inImageRef, EDSDK.EdsTargetImageType inImageType, EDSDK.EdsSaveImageSetting inSaveSetting, IntPtr outStreamRef) { return EDSDK.EDS_ERR_NOT_SUPPORTED; }
        public static uint EdsCacheImage(IntPtr inImageRef, bool inUseCache) { return EDSDK.EDS_ERR_NOT_SUPPORTED; }
        public static uint EdsReflectImageProperty(IntPtr inImageRef) { return EDSDK.EDS_ERR_NOT_SUPPORTED; }
        /// <summary>
        /// Handlers are never registered, so no camera-added, property, object or state events ever
        /// reach the caller, unlike the SDK.
        /// </summary>
        public static uint EdsSetCameraAddedHandler(EDSDK.EdsCameraAddedHandler inCameraAddedHandler, IntPtr inContext) { return EDSDK.EDS_ERR_NOT_SUPPORTED; }
        public static uint EdsSetPropertyEventHandler(IntPtr inCameraRef, uint inEvnet, EDSDK.EdsPropertyEventHandler inPropertyEventHandler, IntPtr inContext) { return EDSDK.EDS_ERR_NOT_SUPPORTED; }
        public static uint EdsSetObjectEventHandler(IntPtr inCameraRef, uint inEvnet, EDSDK.EdsObjectEventHandler inObjectEventHandler, IntPtr inContext) { return EDSDK.EDS_ERR_NOT_SUPPORTED; }
        public static uint EdsSetCameraStateEventHandler(IntPtr inCameraRef, uint inEvnet, EDSDK.EdsStateEventHandler inStateEventHandler, IntPtr inContext) { return EDSDK.EDS_ERR_NOT_SUPPORTED; }
        public static uint EdsCreateEvfImageRef(IntPtr inStreamRef, out IntPtr outEvfImageRef) { return EDSDK.EdsCreateEvfImageRef(inStreamRef, out outEvfImageRef); }
        public static uint EdsDownloadEvfImage(IntPtr inCameraRef, IntPtr outEvfImageRef) { return EDSDK.EdsDownloadEvfImage(inCameraRef, outEvfImageRef); }
        public static uint EdsGetPointer(IntPtr inStreamRef, out IntPtr outPointer) { return EDSDK.EdsGetPointer(inStreamRef, out outPointer); }
    }
}
