// Stand-in for the scanner host's Canon proxy contract (CanonProxyInterface): the calls of the Canon
// camera SDK that a host may serve from another process, the exception that carries their faults, and
// the wrappers that hand the SDK's callbacks across.
using System;
using EDSDKLib;

namespace CanonProxyInterface
{
    public interface ICanonProxy
    {
        uint Version { get; }
        uint EdsInitializeSDK();
        uint EdsTerminateSDK();
        uint EdsRetain(IntPtr inRef);
        uint EdsRelease(IntPtr inRef);
        uint EdsGetChildCount(IntPtr inRef, out int outCount);
        uint EdsGetChildAtIndex(IntPtr inRef, int inIndex, out IntPtr outRef);
        uint EdsGetParent(IntPtr inRef, out IntPtr outParentRef);
        uint EdsGetPropertySize(IntPtr inRef, uint inPropertyID, Int32 inParam, out EDSDK.EdsDataType outDataType, out Int32 outSize);
        uint EdsGetPropertyData(IntPtr inRef, uint inPropertyID, Int32 inParam, out uint outPropertyData);
        uint EdsGetPropertyData(IntPtr inRef, uint inPropertyID, Int32 inParam, out EDSDK.EdsTime outPropertyData);
        uint EdsGetPropertyData(IntPtr inRef, uint inPropertyID, Int32 inParam, out string outPropertyData);
        uint EdsSetPropertyData(IntPtr inRef, uint inPropertyID, Int32 inParam, Int32 inPropertySize, Object inPropertyData);
        uint EdsGetPropertyDesc(IntPtr inRef, uint inPropertyID, out EDSDK.EdsPropertyDesc outPropertyDesc);
        uint EdsGetCameraList(out IntPtr outCameraListRef);
        uint EdsGetDeviceInfo(IntPtr inCameraRef, out EDSDK.EdsDeviceInfo outDeviceInfo);
        uint EdsOpenSession(IntPtr inCameraRef);
        uint EdsCloseSession(IntPtr inCameraRef);
        uint EdsSendCommand(IntPtr inCameraRef, uint inCommand, Int32 inParam);
        uint EdsSendStatusCommand(IntPtr inCameraRef, uint inCameraState, Int32 inParam);
        uint EdsSetCapacity(IntPtr inCameraRef, EDSDK.EdsCapacity inCapacity);
        uint EdsGetVolumeInfo(IntPtr inCameraRef, out EDSDK.EdsVolumeInfo outVolumeInfo);
        uint EdsFormatVolume(IntPtr inVolumeRef);
        uint EdsGetDirectoryItemInfo(IntPtr inDirItemRef, out EDSDK.EdsDirectoryItemInfo outDirItemInfo);
        uint EdsDeleteDirectoryItem(IntPtr inDirItemRef);
        uint EdsDownload(IntPtr inDirItemRef, uint inReadSize, IntPtr outStream);
        uint EdsDownloadCancel(IntPtr inDirItemRef);
        uint EdsDownloadComplete(IntPtr inDirItemRef);
        uint EdsDownloadThumbnail(IntPtr inDirItemRef, IntPtr outStream);
        uint EdsGetAttribute(IntPtr inDirItemRef, out EDSDK.EdsFileAttribute outFileAttribute);
        uint EdsSetAttribute(IntPtr inDirItemRef, EDSDK.EdsFileAttribute inFileAttribute);
        uint EdsCreateFileStream(string inFileName, EDSDK.EdsFileCreateDisposition inCreateDisposition, EDSDK.EdsAccess inDesiredAccess, out IntPtr outStream);
        uint EdsCreateMemoryStream(uint inBufferSize, out IntPtr outStream);
        uint EdsCreateStreamEx(string inFileName, EDSDK.EdsFileCreateDisposition inCreateDisposition, EDSDK.EdsAccess inDesiredAccess, out IntPtr outStream);
        uint EdsCreateMemoryStreamFromPointer(IntPtr inUserBuffer, uint inBufferSize, out IntPtr outStream);
        uint EdsGetBuffer(IntPtr inStreamRef, out byte[] buffer);
        uint EdsRead(IntPtr inStreamRef, uint inReadSize, IntPtr outPointer, out uint outReadSize);
        uint EdsWrite(IntPtr inStreamRef, uint inWriteSize, IntPtr inBuffer, out uint outWrittenSize);
        uint EdsSeek(IntPtr inStreamRef, Int32 inSeekOffset, EDSDK.EdsSeekOrigin inSeekOrigin);
        uint EdsGetPosition(IntPtr inStreamRef, out uint outPosition);
        uint EdsGetLength(IntPtr inStreamRef, out uint outLength);
        uint EdsCopyData(IntPtr inStreamRef,uint inWriteSize,IntPtr outStreamRef);
        uint EdsSetProgressCallback(IntPtr inRef, EDSDK.EdsProgressCallback inProgressFunc, EDSDK.EdsProgressOption inProgressOption, IntPtr inContext);
        uint EdsCreateImageRef(IntPtr inStreamRef, out IntPtr outImageRef);
        uint EdsGetImageInfo(IntPtr inImageRef, EDSDK.EdsImageSource inImageSource, out EDSDK.EdsImageInfo outImageInfo);
        uint EdsGetImage(IntPtr inImageRef, EDSDK.EdsImageSource inImageSource, EDSDK.EdsTargetImageType inImageType, EDSDK.EdsRect inSrcRect, EDSDK.EdsSize inDstSize, IntPtr outStreamRef);
        uint EdsSaveImage(IntPtr inImageRef, EDSDK.EdsTargetImageType inImageType, EDSDK.EdsSaveImageSetting inSaveSetting, IntPtr outStreamRef);
        uint EdsCacheImage(IntPtr inImageRef, bool inUseCache);
        uint EdsReflectImageProperty(IntPtr inImageRef);
        uint EdsSetCameraAddedHandler(EDSDK.EdsCameraAddedHandler inCameraAddedHandler, IntPtr inContext);
        uint EdsSetPropertyEventHandler(IntPtr inCameraRef, uint inEvnet, EDSDK.EdsPropertyEventHandler inPropertyEventHandler, IntPtr inContext);
        uint EdsSetObjectEventHandler(IntPtr inCameraRef, uint inEvnet, EDSDK.EdsObjectEventHandler inObjectEventHandler, IntPtr inContext);
        uint EdsSetCameraStateEventHandler(IntPtr inCameraRef, uint inEvnet, EDSDK.EdsStateEventHandler inStateEventHandler, IntPtr inContext);
        uint EdsCreateEvfImageRef(IntPtr inStreamRef, out IntPtr outEvfImageRef);
        uint EdsDownloadEvfImage(IntPtr inCameraRef, IntPtr outEvfImageRef);
    }

    public class CanonProxyException : Exception
    {
        public CanonProxyException(string message) : base(message) { }
        public CanonProxyException(Exception inner) : base(inner.Message, inner) { }
    }

    public class ProxyProgressCallback
    {
        private readonly EDSDK.EdsProgressCallback handler;
        public ProxyProgressCallback(EDSDK.EdsProgressCallback handler) { this.handler = handler; EventHandler = Invoke; }
        public EDSDK.EdsProgressCallback EventHandler { get; private set; }
        private uint Invoke(uint inPercent, IntPtr inContext, ref bool outCancel) { return handler(inPercent, inContext, ref outCancel); }
    }

    public class ProxyCameraAddedHandler
    {
        private readonly EDSDK.EdsCameraAddedHandler handler;
        public ProxyCameraAddedHandler(EDSDK.EdsCameraAddedHandler handler) { this.handler = handler; EventHandler = Invoke; }
        public EDSDK.EdsCameraAddedHandler EventHandler { get; private set; }
        private uint Invoke(IntPtr inContext) { return handler(inContext); }
    }

    public class ProxyPropertyEventHandler
    {
        private readonly EDSDK.EdsPropertyEventHandler handler;
        public ProxyPropertyEventHandler(EDSDK.EdsPropertyEventHandler handler) { this.handler = handler; EventHandler = Invoke; }
        public EDSDK.EdsPropertyEventHandler EventHandler { get; private set; }
        private uint Invoke(uint inEvent, uint inPropertyID, uint inParam, IntPtr inContext) { return handler(inEvent, inPropertyID, inParam, inContext); }
    }

    public class ProxyObjectEventHandler
    {
        private readonly EDSDK.EdsObjectEventHandler handler;
        public ProxyObjectEventHandler(EDSDK.EdsObjectEventHandler handler) { this.handler = handler; EventHandler = Invoke; }
        public EDSDK.EdsObjectEventHandler EventHandler { get; private set; }
        private uint Invoke(uint inEvent, IntPtr inRef, IntPtr inContext) { return handler(inEvent, inRef, inContext); }
    }

    public class ProxyStateEventHandler
    {
        private readonly EDSDK.EdsStateEventHandler handler;
        public ProxyStateEventHandler(EDSDK.EdsStateEventHandler handler) { this.handler = handler; EventHandler = Invoke; }
        public EDSDK.EdsStateEventHandler EventHandler { get; private set; }
        private uint Invoke(uint inEvent, uint inParameter, IntPtr inContext) { return handler(inEvent, inParameter, inContext); }
    }
}
