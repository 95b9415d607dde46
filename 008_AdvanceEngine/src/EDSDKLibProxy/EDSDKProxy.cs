/*
 * Forwards each camera SDK call either to an inner ICanonProxy instance or, when none was
 * supplied, straight to the 32-bit native bindings in EDSDKLib32.EDSDK32. EdsInitializeSDK records
 * the calling thread, and each SDK method after it checks the current thread against that id
 * before doing anything, so all use must stay on that thread. On the inner-proxy path any
 * exception is rethrown as CanonProxyException. Callback delegates are wrapped in proxy objects
 * held by GCHandles, kept in single fields or in Hashtables keyed by camera and event, so the
 * wrappers stay reachable while registered. On the native path, three property reads and the
 * buffer read marshal through unmanaged memory here.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;
using CanonProxyInterface;
using System.Diagnostics;
using EDSDKLib;

namespace EDSDKLibProxy
{
  /// <summary>
  /// Implements ICanonProxy itself, so it can stand wherever an ICanonProxy is expected, adding a
  /// thread check and exception wrapping around the instance it holds.
  /// </summary>
  public class EDSDKProxy:ICanonProxy
  {
    /// <summary>
    /// Managed id of the thread that called EdsInitializeSDK. It stays 0 until then, and managed
    /// thread ids are positive, so CheckThread throws for any call made before initialization.
    /// </summary>
    private int m_ThreadId = 0;
    /// <summary>
    /// Inner implementation. When it is null, each method calls EDSDKLib32.EDSDK32 directly and
    /// skips both the exception wrapping and the callback wrappers.
    /// </summary>
    private ICanonProxy CanonProxy = null;

    /// <summary>
    /// Holds the wrapper from the latest EdsSetProgressCallback on the inner-proxy path. A default
    /// GCHandle reports IsAllocated as false, so the first registration has nothing to free.
    /// </summary>
    private GCHandle m_ProgressEventHandler;

    /// <summary>
    /// Passing null selects the direct native path for every method. The reference is stored as
    /// given and is never replaced afterwards.
    /// </summary>
    public EDSDKProxy(ICanonProxy proxy)
    {
      CanonProxy = proxy;
    }

    public UInt32 Version
    {
      // Has no thread check and no native branch: it always reads the inner proxy's version, so it
      // works from any thread and before EdsInitializeSDK.
      get
      {
        try
        {
          return CanonProxy.Version;
        }
        catch (Exception exception)
        {
          // Keeps the original exception inside the new one, so callers catch a single exception
          // type but can still reach the underlying failure.
          throw new CanonProxyException(exception);
        }
      }
    }

    private void CheckThread()
    {
      // Compares ids only and ignores CanonProxy, so the rule applies to the native path too. A
      // call from any other thread throws before reaching the SDK.
      if (m_ThreadId != System.Threading.Thread.CurrentThread.ManagedThreadId)
      {
        throw new CanonProxyException(Common.Resources.Errors.Cameras_Canon_ProxyThreadingError);
      }
    }

    #region 基本レイヤ
    #region 初期化・終了
    //-----------------------------------------------------------------------
    // Μ手順
    // SDKライブラリの初期化処理と終了処理を行います。
    // アプリケーションの起動時にEdsInitializeSDKを、終了時にEdsTerminateSDKを
    // 呼びだして下さい。
    //-----------------------------------------------------------------------

    /// <summary>
    /// SDKライブラリを初期化します。
    /// </summary>
    public uint EdsInitializeSDK()
    {
      // Records the thread before the SDK call, so later calls are bound to this thread even if
      // initialization fails or throws. Calling this again from another thread rebinds every later
      // call to that thread.
      m_ThreadId = System.Threading.Thread.CurrentThread.ManagedThreadId;

      // Signals a debugger breakpoint when initialization runs on a thread whose managed id is not
      // 1. Execution then continues normally.
      if (m_ThreadId != 1)
      {
        Debugger.Break();
      }

      if (CanonProxy == null)
      {
        // Native path. Exceptions raised here are not wrapped in CanonProxyException, unlike those
        // from the inner proxy.
        return EDSDKLib32.EDSDK32.EdsInitializeSDK();
      }

      try
      {
        return CanonProxy.EdsInitializeSDK();
      }
      catch (Exception exception)
      {
        throw new CanonProxyException(exception);
      }
    }


    /// <summary>
    /// SDKライブラリの使用を終了します
    /// </summary>
    public uint EdsTerminateSDK()
    {
      // Termination is bound to the initializing thread. m_ThreadId is not reset, so later calls
      // on the same thread still pass CheckThread.
      CheckThread();

      if (CanonProxy == null)
      {
        return EDSDKLib32.EDSDK32.EdsTerminateSDK();
      }

      try
      {
        return CanonProxy.EdsTerminateSDK();
      }
      catch (Exception exception)
      {
        throw new CanonProxyException(exception);
      }
    }
    #endregion

    #region オブジェクト操作
    //-----------------------------------------------------------------------
    // Μ手順
    // オブジェクトの生存管理を行います。
    //-----------------------------------------------------------------------

    /// <summary>
    /// オブジェクトの参照カウントをインクリメントします。
    /// </summary>
    public uint EdsRetain(IntPtr inRef)
    {

      // The returned value is the SDK result code, passed back unchanged. 0 means success, which
      // is the test EdsGetBuffer applies below.
      CheckThread();

      if (CanonProxy == null)
      {
        return EDSDKLib32.EDSDK32.EdsRetain(inRef);
      }

      try
      {
        return CanonProxy.EdsRetain(inRef);
      }
      catch (Exception exception)
      {
        throw new CanonProxyException(exception);
      }
    }


    /// <summary>
    /// オブジェクトの参照カウントをデクリメントします。
    /// 参照カウントが0になるとオブジェクトは解放されます。
    /// </summary>  
    public uint EdsRelease(IntPtr inRef)
    {
      // This wrapper keeps no count of its own, so each retain a caller takes must be balanced by
      // its own release on the same reference.
      CheckThread();

      if (CanonProxy == null)
      {
        return EDSDKLib32.EDSDK32.EdsRelease(inRef);
      }

      try
      {
        return CanonProxy.EdsRelease(inRef);
      }
      catch (Exception exception)
      {
        throw new CanonProxyException(exception);
      }
    }
    #endregion

    #region アイテム操作
    //-----------------------------------------------------------------------
    // Μ手順
    // アイテム情報の取得などを行います。
    // EOSシステムではカメラ、ボリューム、フォルダ、または、ファイルの情報は
    // 全てアイテムとして扱います。
    // 情報を知りたいアイテムのアイテムリファレンスを指定して、各情報を取得します。
    //-----------------------------------------------------------------------


    /// <summary>
    /// 指定オブジェクトの子オブジェクト数を取得します。
    /// アイテムリファレンスに対して指定すると、アイテム数が返ってきます。
    /// オブジェクトリファレンスに対して指定すると、オブジェクト数が返ってきます。
    /// </summary>
    public uint EdsGetChildCount(IntPtr inRef, out int outCount)
    {
      // outCount is whatever the chosen backend writes. If the inner proxy throws, the exception
      // propagates and the caller never sees an out value.
      CheckThread();

      if (CanonProxy == null)
      {
        return EDSDKLib32.EDSDK32.EdsGetChildCount(inRef, out outCount);
      }

      try
      {
        return CanonProxy.EdsGetChildCount(inRef, out outCount);
      }
      catch (Exception exception)
      {
        throw new CanonProxyException(exception);
      }
    }


    /// <summary>
    /// 指定オブジェクトの子オブジェクトを取得します。
    /// アイテムリファレンスの子は、アイテムです。
    /// アイテムリファレンスを指定すると、指定インデックスの子アイテムへ
    /// のリファレンスが返ってきます。
    /// オブジェクトリファレンスを指定することも可能です。
    /// </summary>
    public uint EdsGetChildAtIndex(IntPtr inRef, int inIndex, out IntPtr outRef)
    {
      // Used with EdsGetChildCount for enumeration: callers fetch the count, then request each
      // child by index. The child reference comes back through outRef.
      CheckThread();

      if (CanonProxy == null)
      {
        return EDSDKLib32.EDSDK32.EdsGetChildAtIndex(inRef, inIndex, out outRef);
      }

      try
      {
        return CanonProxy.EdsGetChildAtIndex(inRef, inIndex, out outRef);
      }
      catch (Exception exception)
      {
        throw new CanonProxyException(exception);
      }
    }



    /// <summary>
    /// 指定オブジェクトの親オブジェクトを取得します。
    /// アイテムリファレンスを指定すると、その親アイテムオブジェクトへの
    /// リファレンスが返ってきます。
    /// オブジェクトリファレンスを指定することも可能です。
    /// 取得した親オブジェクトリファレンスは EdsRetain等の処理は必要ありません。
    /// </summary>
    public uint EdsGetParent(IntPtr inRef, out IntPtr outParentRef)
    {
      // Dispatches like the other getters. No retain or release is done here on the parent
      // reference returned.
      CheckThread();
      if (CanonProxy == null)
      {
        return EDSDKLib32.EDSDK32.EdsGetParent(inRef, out outParentRef);
      }

      try
      {
        return CanonProxy.EdsGetParent(inRef, out outParentRef);
      }
      catch (Exception exception)
      {
        throw new CanonProxyException(exception);
      }
    }




    /// <summary>
    /// 指定オブジェクトのプロパティに対応するサイズ及びデータタイプを取得します。
    /// </summary>
    public uint EdsGetPropertySize(IntPtr inRef,
    uint inPropertyID,
    Int32 inParam,
    out EDSDK.EdsDataType outDataType,
    out Int32 outSize)
    {
      // Lets a caller learn a property's data type and byte size before choosing an
      // EdsGetPropertyData overload or a buffer size.
      CheckThread();

      if (CanonProxy == null)
      {
        return EDSDKLib32.EDSDK32.EdsGetPropertySize(inRef, inPropertyID, inParam, out outDataType, out outSize);
      }

      try
      {
        return CanonProxy.EdsGetPropertySize(inRef, inPropertyID, inParam, out outDataType, out outSize);
      }
      catch (Exception exception)
      {
        throw new CanonProxyException(exception);
      }
    }

    public uint EdsGetPropertyData(IntPtr inRef,
    uint inPropertyID,
    Int32 inParam,
    out uint outPropertyData)
    {
      // Typed overload for 4-byte numeric properties. Like every call after initialization, it
      // must run on the initializing thread.
      CheckThread();

      if (CanonProxy == null)
      {
        // The buffer is sized from the managed uint, 4 bytes, and that same size is passed to the
        // SDK as the most it may write.
        Int32 size = Marshal.SizeOf(typeof(uint));

        IntPtr pos = Marshal.AllocHGlobal(size);
        uint err = EDSDKLib32.EDSDK32.EdsGetPropertyData(inRef, inPropertyID, inParam, size, pos);
        // The value is read back whether or not err reports success, so callers should check the
        // returned code before using outPropertyData.
        outPropertyData = (uint)Marshal.PtrToStructure(pos, typeof(uint));
        // Freed only after the value has been copied out. The out variable holds its own copy, so
        // nothing refers to the unmanaged block afterwards.
        Marshal.FreeHGlobal(pos);

        return err;
      }

      try
      {
        // The inner proxy receives the typed out parameter and does its own marshalling, so no
        // unmanaged buffer is used on this path.
        return CanonProxy.EdsGetPropertyData(inRef, inPropertyID, inParam, out outPropertyData);
      }
      catch (Exception exception)
      {
        throw new CanonProxyException(exception);
      }
    }

    /// <summary>
    /// オブジェクトのプロパティを取得します。
    /// </summary>
    public uint EdsGetPropertyData(IntPtr inRef,
                                 uint inPropertyID,
                                 Int32 inParam,
                                 out EDSDK.EdsTime outPropertyData)
    {
      CheckThread();

      if (CanonProxy == null)
      {
        // The size comes from the marshalled layout of the managed EdsTime declaration, not from
        // the SDK, so that declaration must match the native time layout.
        Int32 size = Marshal.SizeOf(typeof(EDSDK.EdsTime));

        IntPtr pos = Marshal.AllocHGlobal(size);
        uint err = EDSDKLib32.EDSDK32.EdsGetPropertyData(inRef, inPropertyID, inParam, size, pos);
        // Builds a new EdsTime from the native bytes. As in the uint overload, this happens even
        // when err is nonzero.
        outPropertyData = (EDSDK.EdsTime)Marshal.PtrToStructure(pos, typeof(EDSDK.EdsTime));
        Marshal.FreeHGlobal(pos);
        return err;
      }

      try
      {
        return CanonProxy.EdsGetPropertyData(inRef, inPropertyID, inParam, out outPropertyData);
      }
      catch (Exception exception)
      {
        throw new CanonProxyException(exception);
      }
    }

    /// <summary>
    /// オブジェクトのプロパティを取得します。
    /// </summary>
    public uint EdsGetPropertyData(IntPtr inRef,
                             uint inPropertyID,
                             Int32 inParam,
                             out string outPropertyData)
    {

      CheckThread();

      if (CanonProxy == null)
      {
        // A fixed 256-byte buffer, also passed to the SDK as the size limit. A string property
        // longer than that cannot come back whole through this path.
        IntPtr pos = Marshal.AllocHGlobal(256);
        uint err = EDSDKLib32.EDSDK32.EdsGetPropertyData(inRef, inPropertyID, inParam, 256, pos);
        // Reads ANSI bytes up to the first zero byte. A buffer starting with the bytes for AB
        // followed by 0 yields AB, and the remaining bytes are ignored.
        outPropertyData = Marshal.PtrToStringAnsi(pos);
        // Freed after the managed string has been built, so the returned string does not depend on
        // this block.
        Marshal.FreeHGlobal(pos);

        return err;
      }

      try
      {
        return CanonProxy.EdsGetPropertyData(inRef, inPropertyID, inParam, out outPropertyData);
      }
      catch (Exception exception)
      {
        throw new CanonProxyException(exception);
      }
    }


    /// <summary>
    /// オブジェクトのプロパティを設定します。
    /// </summary>
    public uint EdsSetPropertyData(IntPtr inRef,
                                  uint inPropertyID,
                                  Int32 inParam,
                                  Int32 inPropertySize,
                                  Object inPropertyData)
    {
      // Size and data pass through unchanged on both paths. The caller must make inPropertySize
      // agree with the data object, since nothing checks it here.
      CheckThread();

      if (CanonProxy == null)
      {
        return EDSDKLib32.EDSDK32.EdsSetPropertyData(inRef, inPropertyID, inParam, inPropertySize, inPropertyData);
      }
      try
      {
        return CanonProxy.EdsSetPropertyData(inRef, inPropertyID, inParam, inPropertySize, inPropertyData);
      }

      catch (Exception exception)
      {
        throw new CanonProxyException(exception);
      }
    }


    /// <summary>
    /// オブジェクトのプロパティが設定可能かどうかを判定します。
    /// アイテムリファレンスに対して本APIを使用すると、実際に設定するまでもなく
    /// プロパティが設定可能かどうかを確認できます。
    /// 設定可能な場合は、対応したサイズ、取得済みプロパティのデータタイプが取得できます。
    /// </summary>
    public uint EdsGetPropertyDesc(IntPtr inRef,
                                uint inPropertyID,
                                out EDSDK.EdsPropertyDesc outPropertyDesc)
    {
      // The descriptor struct is filled by whichever backend answers. It is commonly read before
      // EdsSetPropertyData to learn the allowed values.
      CheckThread();

      if (CanonProxy == null)
      {
        return EDSDKLib32.EDSDK32.EdsGetPropertyDesc(inRef, inPropertyID, out outPropertyDesc);
      }
      try
      {
        return CanonProxy.EdsGetPropertyDesc(inRef, inPropertyID, out outPropertyDesc);
      }

      catch (Exception exception)
      {
        throw new CanonProxyException(exception);
      }
    }
    #endregion

    #region カメラリストとカメラ
    //-----------------------------------------------------------------------
    // Μ手順
    // カメラリストの取得を行います。
    // カメラリストにアクセスしてカメラを操作するには、セッション管理を行う
    // 必要があります。
    // カメラの操作を終了する場合は、リリースをして下さい。
    // 一つ以上のカメラの取得には、EdsGetChildCountとEdsGetChildAtIndexを使用して下さい。
    //-----------------------------------------------------------------------

    /// <summary>
    /// カメラリストを取得します。
    /// </summary>
    public uint EdsGetCameraList(out IntPtr outCameraListRef)
    {
      // The list reference returned here is the parent used with EdsGetChildCount and
      // EdsGetChildAtIndex to reach individual camera references.
      CheckThread();
      if (CanonProxy == null)
      {
        return EDSDKLib32.EDSDK32.EdsGetCameraList(out outCameraListRef);
      }

      try
      {
        return CanonProxy.EdsGetCameraList(out outCameraListRef);
      }
      catch (Exception exception)
      {
        throw new CanonProxyException(exception);
      }
    }


    /// <summary>
    /// カメラ情報を取得します。
    /// カメラが動作可能となったとき、必要となる情報を返します。
    /// </summary>
    public uint EdsGetDeviceInfo(IntPtr inCameraRef, out EDSDK.EdsDeviceInfo outDeviceInfo)
    {
      // Takes a camera reference, typically one obtained from the camera list by index, and
      // returns its descriptor struct by value.
      CheckThread();

      if (CanonProxy == null)
      {
        return EDSDKLib32.EDSDK32.EdsGetDeviceInfo(inCameraRef, out outDeviceInfo);
      }
      try
      {
        return CanonProxy.EdsGetDeviceInfo(inCameraRef, out outDeviceInfo);
      }
      catch (Exception exception)
      {
        throw new CanonProxyException(exception);
      }
    }

    /// <summary>
    /// カメラとの通信セッションを開始します。
    /// カメラのコマンドを実行するには、本 API を実行して下さい。
    /// ダウンロードは通信セッションを開かなくても実行できます。
    /// </summary>
    public uint EdsOpenSession(IntPtr inCameraRef)
    {
      // The session is tied to inCameraRef. The same reference is later handed to EdsCloseSession,
      // again on the initializing thread.
      CheckThread();

      if (CanonProxy == null)
      {
        return EDSDKLib32.EDSDK32.EdsOpenSession(inCameraRef);
      }
      try
      {
        return CanonProxy.EdsOpenSession(inCameraRef);
      }
      catch (Exception exception)
      {
        throw new CanonProxyException(exception);
      }
    }

    /// <summary>
    /// カメラとの通信セッションを終了します。
    /// 通信セッションを終了してもカメラとはイベントの通信行うことが可能です。
    /// 再度データ通信を行う際に EdsOpenSession を使用して下さい。
    /// カメラとの接続の終了は、カメラオブジェクトの参照を解除する必要があります。
    /// </summary>
    public uint EdsCloseSession(IntPtr inCameraRef)
    {
      // Closing does not release inCameraRef. Releasing it is a separate EdsRelease call on the
      // same reference.
      CheckThread();

      if (CanonProxy == null)
      {
        return EDSDKLib32.EDSDK32.EdsCloseSession(inCameraRef);
      }

      try
      {
        return CanonProxy.EdsCloseSession(inCameraRef);
      }
      catch (Exception exception)
      {
        throw new CanonProxyException(exception);
      }
    }

    #endregion

    #region コマンド発行
    //-----------------------------------------------------------------------
    // Μ手順
    // カメラに対してコマンドを発行し、カメラの制御を行います。
    // 対応している機能については各カメラの機能を参照してください。
    //-----------------------------------------------------------------------

    /// <summary>
    /// カメラに対し、各種コマンドを送信します。
    /// データ転送が必要なコマンドの場合は、EdsDownload() API を使用して下さい。
    /// カメラに排他的コマンドを発行した後の処理によっては、発行したコマンド
    /// が終了していない場合がありますので注意して下さい。
    /// 排他的コマンドの場合は、本APIの前に EdsSendStatusCommand で busy
    /// の確認をしてから実行して下さい。
    /// </summary>
    public uint EdsSendCommand(IntPtr inCameraRef,
                              uint inCommand,
                              Int32 inParam)
    {
      // Command id and parameter pass through unchanged. The result code alone reports whether the
      // camera accepted the command.
      CheckThread();

      if (CanonProxy == null)
      {
        return EDSDKLib32.EDSDK32.EdsSendCommand(inCameraRef, inCommand, inParam);
      }

      try
      {
        return CanonProxy.EdsSendCommand(inCameraRef, inCommand, inParam);
      }
      catch (Exception exception)
      {
        throw new CanonProxyException(exception);
      }
    }

    /// <summary>
    /// カメラの状態を強制的に設定します。
    /// カメラの状態を強制的にロックして排他的なコマンドが実行できない状態に
    /// することが可能です。
    /// SDK 環境を開放する場合、本 API でロックしたカメラの状態をアンロック
    /// する必要があります。アンロックを実行しない場合、リリースされない場合
    /// があります。
    /// </summary>
    public uint EdsSendStatusCommand(IntPtr inCameraRef,
                                    uint inCameraState,
                                    Int32 inParam)
    {
      // Shares the dispatch pattern of EdsSendCommand but targets camera state. The state id and
      // parameter are forwarded as given.
      CheckThread();

      if (CanonProxy == null)
      {
        return EDSDKLib32.EDSDK32.EdsSendStatusCommand(inCameraRef, inCameraState, inParam);
      }
      try
      {
        return CanonProxy.EdsSendStatusCommand(inCameraRef, inCameraState, inParam);
      }
      catch (Exception exception)
      {
        throw new CanonProxyException(exception);
      }
    }

    /// <summary>
    /// カメラのホスト残量を設定します。
    /// EdsDownload を実行する前にホストの残量を変更することにより、転送する
    /// データ量を事前に指定することが可能です。
    /// 本APIは、ホストに対する操作です。
    /// 本 API を実行しない場合、RW)(が指定されます。
    /// </summary>
    public uint EdsSetCapacity(IntPtr inCameraRef, EDSDK.EdsCapacity inCapacity)
    {
      // EdsCapacity is passed by value, so the caller's struct is not altered by either backend.
      CheckThread();

      if (CanonProxy == null)
      {
        return EDSDKLib32.EDSDK32.EdsSetCapacity(inCameraRef, inCapacity);
      }
      try
      {
        return CanonProxy.EdsSetCapacity(inCameraRef, inCapacity);
      }
      catch (Exception exception)
      {
        throw new CanonProxyException(exception);
      }
    }
    #endregion

    #region ボリューム操作
    //-----------------------------------------------------------------------
    // Μ手順
    // カメラに入っている記憶媒体にアクセスを行います。
    // カメラにメモリカードが入っていない場合はエラーを返します。
    //-----------------------------------------------------------------------

    /// <summary>
    /// ボリュームの情報を取得する。
    /// 記憶媒体の状態が、空き容量やアクセス許可状態などが変更になっても
    /// 取得した情報は更新されないため、再度情報を取得する必要があります。
    /// </summary>
    public uint EdsGetVolumeInfo(IntPtr inCameraRef, out EDSDK.EdsVolumeInfo outVolumeInfo)
    {
      // The volume info struct is a snapshot filled at call time. Callers query again to see later
      // changes.
      CheckThread();

      if (CanonProxy == null)
      {
        return EDSDKLib32.EDSDK32.EdsGetVolumeInfo(inCameraRef, out outVolumeInfo);
      }
      try
      {
        return CanonProxy.EdsGetVolumeInfo(inCameraRef, out outVolumeInfo);
      }
      catch (Exception exception)
      {
        throw new CanonProxyException(exception);
      }
    }


    /// <summary>
    /// ボリュームをフォーマットします。
    /// </summary>
    public uint EdsFormatVolume(IntPtr inVolumeRef)
    {
      // Forwards the format request directly. No confirmation or extra check happens in this
      // wrapper.
      CheckThread();

      if (CanonProxy == null)
      {
        return EDSDKLib32.EDSDK32.EdsFormatVolume(inVolumeRef);
      }
      try
      {
        return CanonProxy.EdsFormatVolume(inVolumeRef);
      }
      catch (Exception exception)
      {
        throw new CanonProxyException(exception);
      }
    }

    #endregion

    #region ディレクトリアイテム操作
    //-----------------------------------------------------------------------
    // Μ手順
    // カメラの記憶媒体内のディレクトリ構造に対してアクセスすることが可能です。
    // ディレクトリアイテムに対する操作が可能です。
    // ディレクトリアイテムのサブアイテム列挙には、EdsGetChildCount,EdsGetChildAtIndex
    // が使用できます。
    //-----------------------------------------------------------------------

    /// <summary>
    /// ディレクトリアイテムの情報を取得します。
    /// カード上のファイルやフォルダ、フォルダ構造を確認できます。
    /// ダウンロードされたフォルダも確認できます。
    /// </summary>
    public uint EdsGetDirectoryItemInfo(IntPtr inDirItemRef, out EDSDK.EdsDirectoryItemInfo outDirItemInfo)
    {
      // Fills the directory item struct by value. The item reference itself is neither retained
      // nor released here.
      CheckThread();

      if (CanonProxy == null)
      {
        return EDSDKLib32.EDSDK32.EdsGetDirectoryItemInfo(inDirItemRef, out outDirItemInfo);
      }

      try
      {
        return CanonProxy.EdsGetDirectoryItemInfo(inDirItemRef, out outDirItemInfo);
      }
      catch (Exception exception)
      {
        throw new CanonProxyException(exception);
      }
    }


    /// <summary>
    /// カメラ内のオブジェクトを削除します。
    /// 本処理は動的に実行されるためEdsGetChildAtIndex等を使用してポイント位置を
    /// 再度確認して下さい。
    /// </summary>
    public uint EdsDeleteDirectoryItem(IntPtr inDirItemRef)
    {
      // Deletion can change the order of sibling items, so indexes obtained earlier from
      // EdsGetChildAtIndex may no longer point at the same items.
      CheckThread();

      if (CanonProxy == null)
      {
        return EDSDKLib32.EDSDK32.EdsDeleteDirectoryItem(inDirItemRef);
      }
      try
      {
        return CanonProxy.EdsDeleteDirectoryItem(inDirItemRef);
      }
      catch (Exception exception)
      {
        throw new CanonProxyException(exception);
      }
    }
    #endregion

    #region ダウンロード
    //-----------------------------------------------------------------------
    // Μ手順
    // ファイルのダウンロードに関するAPIです。
    // ダウンロードにダイレクトトランスファー機能を使用します。
    //-----------------------------------------------------------------------

    /// <summary>
    /// カメラからデータを指定ストリームにダウンロードします。
    /// カメラに保管されているオブジェクトを pStream で指定したストリームにダ
    /// ウンロードします。
    /// </summary>
    public uint EdsDownload(IntPtr inDirItemRef, uint inReadSize, IntPtr outStream)
    {
      // outStream is a stream reference, typically made by one of the EdsCreate stream methods
      // below. inReadSize is forwarded without any check against the item's size.
      CheckThread();

      if (CanonProxy == null)
      {
        return EDSDKLib32.EDSDK32.EdsDownload(inDirItemRef, inReadSize, outStream);
      }
      try
      {
        return CanonProxy.EdsDownload(inDirItemRef, inReadSize, outStream);
      }
      catch (Exception exception)
      {
        throw new CanonProxyException(exception);
      }
    }

    /// <summary>
    /// EdsDownload で開始したダウンロード処理をキャンセルします。
    /// </summary>
    public uint EdsDownloadCancel(IntPtr inDirItemRef)
    {
      // Takes the same item reference that was passed to EdsDownload, to stop that transfer.
      CheckThread();

      if (CanonProxy == null)
      {
        return EDSDKLib32.EDSDK32.EdsDownloadCancel(inDirItemRef);
      }
      try
      {
        return CanonProxy.EdsDownloadCancel(inDirItemRef);
      }
      catch (Exception exception)
      {
        throw new CanonProxyException(exception);
      }
    }
    /// <summary>
    /// ダウンロードの完了を報告します。
    /// 転送実行後にカメラ側の処理を完了させる操作です。
    /// EdsDownload 実行後に必ず呼び出して下さい。
    /// </summary>
    public uint EdsDownloadComplete(IntPtr inDirItemRef)
    {
      // Called for the same item after EdsDownload finishes, so the camera side can complete the
      // transfer.
      CheckThread();

      if (CanonProxy == null)
      {
        return EDSDKLib32.EDSDK32.EdsDownloadComplete(inDirItemRef);
      }
      try
      {
        return CanonProxy.EdsDownloadComplete(inDirItemRef);
      }
      catch (Exception exception)
      {
        throw new CanonProxyException(exception);
      }
    }
    #endregion
    #region サムネイル操作
    //-----------------------------------------------------------------------
    // Μ手順
    // カメラに記憶されている画像のサムネイル画像を取得します。
    // 本APIで取得できる画像は指定オブジェクトに依存します。
    // dOS指定可能オブジェクトは、ファイルオブジェクト,ストリームオブジェクト,
    // イメージオブジェクト共有となります。
    //-----------------------------------------------------------------------
    /// <summary>
    /// サムネイル情報を指定ストリームにダウンロードします。
    /// サムネイルを保有している画像(JPEG) では、その画像を、その他の画像に
    /// ついてはフリー画像を返します。
    /// 動画については、動画の先頭の画像をサムネイルとして返します。
    /// </summary>
    public uint EdsDownloadThumbnail(IntPtr inDirItemRef, IntPtr outStream)
    {
      // Writes into a stream reference the caller created earlier. This wrapper neither creates
      // nor releases that stream.
      CheckThread();

      if (CanonProxy == null)
      {
        return EDSDKLib32.EDSDK32.EdsDownloadThumbnail(inDirItemRef, outStream);
      }
      try
      {
        return CanonProxy.EdsDownloadThumbnail(inDirItemRef, outStream);
      }
      catch (Exception exception)
      {
        throw new CanonProxyException(exception);
      }
    }
    #endregion
    #region ダイレクトトランスファー設定
    //-----------------------------------------------------------------------
    // Μ手順
    // ダウンロードの属性を変更するAPIです。
    // 記憶媒体内のアイテムイベントハンドラでアイテム情報を取得してください。
    // 属性を変更しない場合でもアイテムの情報を取得し、解放する必要があります。
    //-----------------------------------------------------------------------

    /// <summary>
    /// ファイルの属性情報を取得します。
    /// この API では、ダウンロードを行わない等を示す属性を取得できます。
    /// EdsGetDirectoryItemInfoでも取得可能です。
    /// </summary>
    public uint EdsGetAttribute(IntPtr inDirItemRef, out EDSDK.EdsFileAttribute outFileAttribute)
    {
      // Returns the attribute by value through the out parameter. The same data can also be read
      // via EdsGetDirectoryItemInfo.
      CheckThread();

      if (CanonProxy == null)
      {
        return EDSDKLib32.EDSDK32.EdsGetAttribute(inDirItemRef, out outFileAttribute);
      }

      try
      {
        return CanonProxy.EdsGetAttribute(inDirItemRef, out outFileAttribute);
      }
      catch (Exception exception)
      {
        throw new CanonProxyException(exception);
      }
    }


    /// <summary>
    /// ファイルの属性を設定します。
    /// この API で、ダウンロードを行わない等を示す属性 を変更できます。
    /// 属性を変更せずに、 アイテム情報を取得した場合、 EdsRetainでアイテム
    /// の参照を増やし、 属性変更前にEdsReleaseを実行して下さい。
    /// </summary>
    public uint EdsSetAttribute(IntPtr inDirItemRef, EDSDK.EdsFileAttribute inFileAttribute)
    {
      // The attribute value is forwarded as given. Whether the change is accepted is reported only
      // through the returned code.
      CheckThread();

      if (CanonProxy == null)
      {
        return EDSDKLib32.EDSDK32.EdsSetAttribute(inDirItemRef, inFileAttribute);
      }
      try
      {
        return CanonProxy.EdsSetAttribute(inDirItemRef, inFileAttribute);
      }
      catch (Exception exception)
      {
        throw new CanonProxyException(exception);
      }
    }
    #endregion

    #region ストリーム操作
    //-----------------------------------------------------------------------
    // Μ手順
    // データストリームの操作APIです。
    //-----------------------------------------------------------------------

    /// <summary>
    /// ファイルストリームの生成をします。
    /// ダウンロードの出力先などのファイル名のストリームを生成する場合に使
    /// 用します。
    /// inCreateDispositionがkEdsCreateDispositionAlwaysCreate の場合、同一
    /// ファイル名が存在すると、上書きされます。
    /// </summary>
    public uint EdsCreateFileStream(string inFileName,
                                   EDSDK.EdsFileCreateDisposition inCreateDisposition,
                                   EDSDK.EdsAccess inDesiredAccess,
                                   out IntPtr outStream)
    {
      // The file name string goes straight to the backend. Disposition and access flags are
      // forwarded unchanged.
      CheckThread();

      if (CanonProxy == null)
      {
        return EDSDKLib32.EDSDK32.EdsCreateFileStream(inFileName, inCreateDisposition, inDesiredAccess, out outStream);
      }

      try
      {
        return CanonProxy.EdsCreateFileStream(inFileName, inCreateDisposition, inDesiredAccess, out outStream);
      }
      catch (Exception exception)
      {
        throw new CanonProxyException(exception);
      }
    }


    /// <summary>
    /// オンメモリのストリームを生成します。
    /// EdsDownload で転送したデータを受け取るストリームをメモリ上に生成します。
    /// </summary>
    public uint EdsCreateMemoryStream(uint inBufferSize, out IntPtr outStream)
    {
      // The stream reference comes back through outStream and is later used with EdsDownload,
      // EdsGetBuffer or EdsRead, then released with EdsRelease.
      CheckThread();

      if (CanonProxy == null)
      {
        return EDSDKLib32.EDSDK32.EdsCreateMemoryStream(inBufferSize, out outStream);
      }
      try
      {
        return CanonProxy.EdsCreateMemoryStream(inBufferSize, out outStream);
      }
      catch (Exception exception)
      {
        throw new CanonProxyException(exception);
      }
    }

    public uint EdsCreateStreamEx(string inFileName,
                                 EDSDK.EdsFileCreateDisposition inCreateDisposition,
                                 EDSDK.EdsAccess inDesiredAccess,
                                 out IntPtr outStream)
    {
      // Takes the same arguments as EdsCreateFileStream but calls the Ex entry point on both
      // paths.
      CheckThread();

      if (CanonProxy == null)
      {
        return EDSDKLib32.EDSDK32.EdsCreateStreamEx(inFileName, inCreateDisposition, inDesiredAccess, out outStream);
      }
      try
      {
        return CanonProxy.EdsCreateStreamEx(inFileName, inCreateDisposition, inDesiredAccess, out outStream);
      }
      catch (Exception exception)
      {
        throw new CanonProxyException(exception);
      }
    }

    /// <summary>
    /// 領域に対するストリームを生成します。
    /// メモリ確保済みの画像を、直接生成する場合に使用します。
    /// 本処理で生成したストリームの処理に対し、領域の開放処理はSDK側では行いません。
    /// 生成したストリームを開放して下さい。
    /// </summary>
    public uint EdsCreateMemoryStreamFromPointer(IntPtr inUserBuffer, uint inBufferSize, out IntPtr outStream)
    {
      // The stream wraps memory the caller already owns. The caller must keep inUserBuffer alive
      // and valid for inBufferSize bytes while the stream is in use.
      CheckThread();

      if (CanonProxy == null)
      {
        return EDSDKLib32.EDSDK32.EdsCreateMemoryStreamFromPointer(inUserBuffer, inBufferSize, out outStream);
      }
      try
      {
        return CanonProxy.EdsCreateMemoryStreamFromPointer(inUserBuffer, inBufferSize, out outStream);
      }
      catch (Exception exception)
      {
        throw new CanonProxyException(exception);
      }
    }

    /// <summary>
    /// ストリームから、データを取得します。
    /// </summary>
    public uint EdsGetBuffer(IntPtr inStreamRef, out byte[] buffer)
    {
      // Returns a managed copy of the stream's whole content, built here on the native path or by
      // the inner proxy otherwise.
      CheckThread();

      if (CanonProxy == null)
      {
        // Native path: read the stream's data pointer and its length, then copy that many bytes
        // into a new managed array.
        IntPtr ubIntPtr;
        uint inBufferSize;
        uint err = EDSDKLib32.EDSDK32.EdsGetPointer(inStreamRef, out ubIntPtr);
        // The length is only queried when getting the pointer succeeded. Otherwise the size is set
        // to 0 so the variable is definitely assigned.
        if (err == 0)
        {
          err = EDSDKLib32.EDSDK32.EdsGetLength(inStreamRef, out inBufferSize);
        }
        else
        {
          inBufferSize = 0;
        }

        // An error from either call, or a zero pointer that came with success, yields an empty
        // array. err is returned as is, so an empty array can come back with code 0.
        if (err != 0 || ubIntPtr == IntPtr.Zero)
        {
          buffer = new byte[0];
          return err;
        }

        // For a stream of length 4096 this allocates 4096 bytes and copies them all. Because it is
        // a copy, the array stays valid after the stream is released.
        buffer = new byte[inBufferSize];
        Marshal.Copy(ubIntPtr, buffer, 0, (int)inBufferSize);

        return err;
      }
      try
      {
        return CanonProxy.EdsGetBuffer(inStreamRef, out buffer);
      }
      catch (Exception exception)
      {
        throw new CanonProxyException(exception);
      }
    }

    /// <summary>
    /// 指定したストリームから、指定したバイト数を読み込みます。
    /// </summary>
    public uint EdsRead(IntPtr inStreamRef,
                      uint inReadSize,
                      IntPtr outPointer,
                      out uint outReadSize)
    {
      // outPointer must address at least inReadSize writable bytes. outReadSize reports how many
      // bytes the backend actually read.
      CheckThread();

      if (CanonProxy == null)
      {
        return EDSDKLib32.EDSDK32.EdsRead(inStreamRef, inReadSize, outPointer, out outReadSize);
      }
      try
      {
        return CanonProxy.EdsRead(inStreamRef, inReadSize, outPointer, out outReadSize);
      }
      catch (Exception exception)
      {
        throw new CanonProxyException(exception);
      }
    }

    /// <summary>
    /// ストリームへのデータを書き込みます。
    /// </summary>
    public uint EdsWrite(IntPtr inStreamRef,
                             uint inWriteSize,
                             IntPtr inBuffer,
                             out uint outWrittenSize)
    {
      // inBuffer must hold at least inWriteSize readable bytes. outWrittenSize reports how many
      // bytes the backend accepted.
      CheckThread();

      if (CanonProxy == null)
      {
        return EDSDKLib32.EDSDK32.EdsWrite(inStreamRef, inWriteSize, inBuffer, out outWrittenSize);
      }
      try
      {
        return CanonProxy.EdsWrite(inStreamRef, inWriteSize, inBuffer, out outWrittenSize);
      }
      catch (Exception exception)
      {
        throw new CanonProxyException(exception);
      }
    }
    /// <summary>
    /// ストリームの読み込み/書き込みポジションを移動します。
    /// </summary>
    public uint EdsSeek(IntPtr inStreamRef,
                           Int32 inSeekOffset,
                           EDSDK.EdsSeekOrigin inSeekOrigin)
    {
      // The offset is signed, so it can move backwards relative to the chosen origin. Both values
      // pass through unchanged.
      CheckThread();

      if (CanonProxy == null)
      {
        return EDSDKLib32.EDSDK32.EdsSeek(inStreamRef, inSeekOffset, inSeekOrigin);
      }
      try
      {
        return CanonProxy.EdsSeek(inStreamRef, inSeekOffset, inSeekOrigin);
      }
      catch (Exception exception)
      {
        throw new CanonProxyException(exception);
      }
    }

    /// <summary>
    /// ストリーム上の読み込み/書き込みポジションを取得します。
    /// </summary>
    public uint EdsGetPosition(IntPtr inStreamRef, out uint outPosition)
    {
      // Reports the current position, which EdsSeek, EdsRead and EdsWrite move.
      CheckThread();
      if (CanonProxy == null)
      {
        return EDSDKLib32.EDSDK32.EdsGetPosition(inStreamRef, out outPosition);
      }

      try
      {
        return CanonProxy.EdsGetPosition(inStreamRef, out outPosition);
      }
      catch (Exception exception)
      {
        throw new CanonProxyException(exception);
      }
    }


    /// <summary>
    /// ストリーム上のデータの大きさを取得します。
    /// </summary>
    public uint EdsGetLength(IntPtr inStreamRef, out uint outLength)
    {
      // This is the same length query EdsGetBuffer performs internally on the native path.
      CheckThread();
      if (CanonProxy == null)
      {
        return EDSDKLib32.EDSDK32.EdsGetLength(inStreamRef, out outLength);
      }

      try
      {
        return CanonProxy.EdsGetLength(inStreamRef, out outLength);
      }
      catch (Exception exception)
      {
        throw new CanonProxyException(exception);
      }
    }

    public uint EdsCopyData(IntPtr inStreamRef,uint inWriteSize,IntPtr outStreamRef)
    {
      // Both stream references and the byte count are passed through unchanged to the chosen
      // backend.
      CheckThread();

      if (CanonProxy == null)
      {
        return EDSDKLib32.EDSDK32.EdsCopyData(inStreamRef, inWriteSize, outStreamRef);
      }
      try
      {
        return CanonProxy.EdsCopyData(inStreamRef, inWriteSize, outStreamRef);
      }
      catch (Exception exception)
      {
        throw new CanonProxyException(exception);
      }
    }

    /// <summary>
    /// 転送プログレスを通知するプロシージャを登録します。
    /// </summary>
    public uint EdsSetProgressCallback(IntPtr inRef,
                                          EDSDK.EdsProgressCallback inProgressFunc,
                                          EDSDK.EdsProgressOption inProgressOption,
                                          IntPtr inContext)
    {
      CheckThread();

      if (CanonProxy == null)
      {
        // On the native path no handle is taken here, so the caller must keep inProgressFunc
        // reachable for as long as the SDK may call it.
        return EDSDKLib32.EDSDK32.EdsSetProgressCallback(inRef, inProgressFunc, inProgressOption, inContext);
      }

      try
      {
        // The wrapper adapts the caller's delegate. The inner proxy receives the wrapper's
        // EventHandler rather than inProgressFunc itself.
        ProxyProgressCallback proxyCallback = new ProxyProgressCallback(inProgressFunc);

        // Only one progress wrapper is kept per instance, whatever inRef is. Registering for a
        // second reference frees the handle held for the first.
        if (m_ProgressEventHandler.IsAllocated)
        {
          m_ProgressEventHandler.Free();
        }

        // A normal GCHandle keeps the wrapper, and with it the delegate, reachable. It is stored
        // before the inner call, so it stays even if that call returns an error code.
        m_ProgressEventHandler = GCHandle.Alloc(proxyCallback);
        return CanonProxy.EdsSetProgressCallback(inRef, proxyCallback.EventHandler, inProgressOption, inContext);
      }
      catch (Exception exception)
      {
        throw new CanonProxyException(exception);
      }
    }
    #endregion

    #region イメージ操作
    //-----------------------------------------------------------------------
    // Μ手順
    // JPEG/TIFFデータまたはRAWデータの静止画像の画像操作を行うAPIです。
    // EdsGetImageを使用すればRAWデータをレンダリングして
    // BITMAPデータに変換することが可能です。
    //-----------------------------------------------------------------------


    /// <summary>
    /// 静止画像を取得するためのイメージオブジェクトを作成します。
    /// </summary>
    public uint EdsCreateImageRef(IntPtr inStreamRef, out IntPtr outImageRef)
    {
      // The stream must already contain image data, for example from EdsDownload. The image
      // reference comes back through outImageRef.
      CheckThread();

      if (CanonProxy == null)
      {
        return EDSDKLib32.EDSDK32.EdsCreateImageRef(inStreamRef, out outImageRef);
      }
      try
      {
        return CanonProxy.EdsCreateImageRef(inStreamRef, out outImageRef);
      }
      catch (Exception exception)
      {
        throw new CanonProxyException(exception);
      }
    }

    /// <summary>
    /// JPEG/TIFFデータまたはRAWデータの画像情報を取得します。
    /// JPEG/TIFFデータは、ビットマップの情報、RAWデータは、Rawイメージの情報が取得できます。
    /// Rawイメージはカメラで設定されているWBの情報はRAWデータへ埋め込まれています
    /// 必ずしも見栄えの良い WBになっているとはかぎりません。
    /// </summary>
    public uint EdsGetImageInfo(IntPtr inImageRef,
                                EDSDK.EdsImageSource inImageSource,
                                out EDSDK.EdsImageInfo outImageInfo)
    {
      // Takes an image reference from EdsCreateImageRef. The source selector chooses which part of
      // the image is described.
      CheckThread();

      if (CanonProxy == null)
      {
        return EDSDKLib32.EDSDK32.EdsGetImageInfo(inImageRef, inImageSource, out outImageInfo);
      }
      try
      {
        return CanonProxy.EdsGetImageInfo(inImageRef, inImageSource, out outImageInfo);
      }
      catch (Exception exception)
      {
        throw new CanonProxyException(exception);
      }
    }

    /// <summary>
    /// JPEG/TIFFデータまたはRAWデータの静止画像データを取得します。
    /// 画像の指定タイプ・大きさ・補正等を指定できます。JPEG/TIFFデータの場
    /// 合は大きさ変更と補正のみ適用されます。
    /// ビットマップの大きさ変更を行う場合は、ビットマップの情報から変更する
    /// 大きさを取得し、指定してください。
    /// 回転情報が付加されている場合は、回転させた場合の画像情報が返されます。
    /// 取得するビットマップの大きさは取得したビットマップの回転情報によって、
    /// 取得した矩形と大きさがことなりますので注意してください。
    /// 複数回料に分けて画像を受け取ることが可能です(Disk Full Moon モ)
    /// をサポートしているカメラでのみ)。
    /// Full Moon モードをサポートしているカメラではこのAPIでビットマップデ
    /// ータ取得が完了した時点で、RAWデータのカメラ上からの削除を行なって下さい。
    /// ￣削除をしないと次の撮像がもうできなくなります。
    /// 部分補正/拡大のEdsGetImageは回転情報が有効な機種でも回転情報を反映
    /// した形で矩形を指定することが出来ないため、EdsGetImageプロパティで回
    /// 転情報を得て回転情報を参考に矩形指定して下さい。
    /// </summary>
    public uint EdsGetImage(IntPtr inImageRef,
                            EDSDK.EdsImageSource inImageSource,
                            EDSDK.EdsTargetImageType inImageType,
                            EDSDK.EdsRect inSrcRect,
                            EDSDK.EdsSize inDstSize,
                            IntPtr outStreamRef)
    {
      // The rectangle, size and target type are structs passed by value. Output goes into a stream
      // reference the caller created.
      CheckThread();

      if (CanonProxy == null)
      {
        return EDSDKLib32.EDSDK32.EdsGetImage(inImageRef, inImageSource, inImageType, inSrcRect, inDstSize, outStreamRef);
      }
      try
      {
        return CanonProxy.EdsGetImage(inImageRef, inImageSource, inImageType, inSrcRect, inDstSize, outStreamRef);
      }
      catch (Exception exception)
      {
        throw new CanonProxyException(exception);
      }
    }

    /// <summary>
    /// ストリームに保持する画像データをJPEG/TIFFデータとして保存します。
    /// 主にオンメモリ上のRAWデータをJPEG/TIFF画像に変換する場合に使
    /// 用します。
    /// </summary>
    public uint EdsSaveImage(IntPtr inImageRef,
                             EDSDK.EdsTargetImageType inImageType,
                             EDSDK.EdsSaveImageSetting inSaveSetting,
                             IntPtr outStreamRef)
    {
      // The save settings struct is passed by value. Output goes into outStreamRef, which the
      // caller owns and later releases.
      CheckThread();

      if (CanonProxy == null)
      {
        return EDSDKLib32.EDSDK32.EdsSaveImage(inImageRef, inImageType, inSaveSetting, outStreamRef);
      }
      try
      {
        return CanonProxy.EdsSaveImage(inImageRef, inImageType, inSaveSetting, outStreamRef);
      }
      catch (Exception exception)
      {
        throw new CanonProxyException(exception);
      }
    }

    /// <summary>
    /// キャッシュを使用するかを設定します。
    /// </summary>
    public uint EdsCacheImage(IntPtr inImageRef,
                              bool inUseCache)
    {
      // Forwards the cache flag for the given image reference only. No state is kept in this
      // class.
      CheckThread();

      if (CanonProxy == null)
      {
        return EDSDKLib32.EDSDK32.EdsCacheImage(inImageRef, inUseCache);
      }
      try
      {
        return CanonProxy.EdsCacheImage(inImageRef, inUseCache);
      }
      catch (Exception exception)
      {
        throw new CanonProxyException(exception);
      }

    }

    /// <summary>
    /// 画像処理の状態(回転情報)をRAWデータ、JPEG/TIFFデータへ反映します。
    /// </summary>
    public uint EdsReflectImageProperty(IntPtr inImageRef)
    {
      // Acts on one image reference. The result code is returned unchanged from whichever backend
      // answers.
      CheckThread();

      if (CanonProxy == null)
      {
        return EDSDKLib32.EDSDK32.EdsReflectImageProperty(inImageRef);
      }
      try
      {
        return CanonProxy.EdsReflectImageProperty(inImageRef);
      }
      catch (Exception exception)
      {
        throw new CanonProxyException(exception);
      }
    }
    #endregion

    #region イベントハンドラー登録
    //-----------------------------------------------------------------------
    // Μ手順
    // カメラからの通知を受けるハンドラを登録します。
    // カメラの内容が変化した場合、カメラから通知が送信されます。
    // MacOS X では、登録した Runループを稼働する必要があります。
    //-----------------------------------------------------------------------

    /// <summary>
    /// カメラリストの変化通知を受け取るためのコールバック関数を登録します。
    /// カメラの接続が切断された場合もカメラリストを更新する必要があります。
    /// </summary>
    public uint EdsSetCameraAddedHandler(EDSDK.EdsCameraAddedHandler inCameraAddedHandler, IntPtr inContext)
    {
      CheckThread();

      if (CanonProxy == null)
      {
        // On the native path the caller's delegate is passed directly, and no handle is taken to
        // keep it reachable.
        return EDSDKLib32.EDSDK32.EdsSetCameraAddedHandler(inCameraAddedHandler, inContext);
      }

      try
      {
        // The inner proxy is given the wrapper's EventHandler, so the caller's delegate is invoked
        // through the wrapper.
        ProxyCameraAddedHandler proxyCallback = new ProxyCameraAddedHandler(inCameraAddedHandler);

        // Only one camera-added wrapper exists per instance, so a new registration frees the
        // previous handle before storing the next.
        if (m_ProxyCameraAddedHandler.IsAllocated)
        {
          m_ProxyCameraAddedHandler.Free();
        }

        // The handle is stored before the inner call, so it remains held even if registration
        // returns an error code.
        m_ProxyCameraAddedHandler = GCHandle.Alloc(proxyCallback);

        return CanonProxy.EdsSetCameraAddedHandler(proxyCallback.EventHandler, inContext);
      }
      catch (Exception exception)
      {
        throw new CanonProxyException(exception);
      }
    }

    /// <summary>
    /// Single slot for the camera-added wrapper, replaced on each registration on the inner-proxy
    /// path.
    /// </summary>
    private GCHandle m_ProxyCameraAddedHandler;

    /// <summary>
    /// Maps a key made from camera reference and event id to the boxed GCHandle of the current
    /// property-event wrapper.
    /// </summary>
    private Hashtable m_PropertyEventHandlers = new Hashtable();

    /// <summary>
    /// プロパティの状態変化通知を受け取るハンドラを登録します。
    /// EosEvent 以外のプロパティハンドラ登録時に使用するコンテキスト等の領域は拡張してい
    /// ません。そのため、 inContext に設定したアドレスは、イベント発生時に設定されません。
    /// </summary>
    public uint EdsSetPropertyEventHandler(IntPtr inCameraRef,
                                         uint inEvnet,
                                         EDSDK.EdsPropertyEventHandler inPropertyEventHandler,
                                         IntPtr inContext)
    {
      CheckThread();

      if (CanonProxy == null)
      {
        return EDSDKLib32.EDSDK32.EdsSetPropertyEventHandler(inCameraRef, inEvnet, inPropertyEventHandler, inContext);
      }

      try
      {
        // The key joins the pointer's decimal text and the event id. A reference of 4096 with
        // event 256 gives 4096:256, so one wrapper is kept per camera and event pair.
        string handlerKey = inCameraRef.ToString() + ":" + inEvnet.ToString();

        // The Hashtable indexer returns null for a missing key, so only an earlier registration
        // for this exact pair is freed. Unboxing copies the GCHandle, but Free releases the same
        // underlying handle.
        if (m_PropertyEventHandlers[handlerKey] != null)
        {
          ((GCHandle)m_PropertyEventHandlers[handlerKey]).Free();
        }

        // A new wrapper is built after the old handle is freed. The inner proxy is then given its
        // EventHandler instead of the caller's delegate.
        ProxyPropertyEventHandler proxyCallback = new ProxyPropertyEventHandler(inPropertyEventHandler);

        // Overwrites the entry, dropping the freed handle. The new handle keeps the wrapper
        // reachable for callbacks.
        m_PropertyEventHandlers[handlerKey] = GCHandle.Alloc(proxyCallback);

        return CanonProxy.EdsSetPropertyEventHandler(inCameraRef, inEvnet, proxyCallback.EventHandler, inContext);
      }
      catch (Exception exception)
      {
        throw new CanonProxyException(exception);
      }
    }


    /// <summary>
    /// Same keying as m_PropertyEventHandlers, but for object events. Separate tables let one
    /// camera and event id pair hold a handler of each kind without collision.
    /// </summary>
    private Hashtable m_ProxyObjectEventHandlers = new Hashtable();

    /// <summary>
    /// オブジェクトの状態変化通知を受け取るハンドラを登録します。
    /// </summary>
    public uint EdsSetObjectEventHandler(IntPtr inCameraRef,
      uint inEvnet,
      EDSDK.EdsObjectEventHandler inObjectEventHandler,
      IntPtr inContext)
    {
      CheckThread();

      if (CanonProxy == null)
      {
        return EDSDKLib32.EDSDK32.EdsSetObjectEventHandler(inCameraRef, inEvnet, inObjectEventHandler, inContext);
      }
      try
      {
        // Decimal pointer text plus event id. A camera reference of 8192 with event 512 produces
        // the key 8192:512.
        string handlerKey = inCameraRef.ToString() + ":" + inEvnet.ToString();

        // Frees only the wrapper previously registered for this exact camera and event pair. Other
        // pairs keep their handles.
        if (m_ProxyObjectEventHandlers[handlerKey] != null)
        {
          ((GCHandle)m_ProxyObjectEventHandlers[handlerKey]).Free();
        }

        ProxyObjectEventHandler proxyCallback = new ProxyObjectEventHandler(inObjectEventHandler);

        // Stored before the inner call, so the wrapper stays reachable even if that call reports
        // failure.
        m_ProxyObjectEventHandlers[handlerKey] = GCHandle.Alloc(proxyCallback);

        return CanonProxy.EdsSetObjectEventHandler(inCameraRef, inEvnet, proxyCallback.EventHandler, inContext);
      }
      catch (Exception exception)
      {
        throw new CanonProxyException(exception);
      }
    }


    /// <summary>
    /// Third table with the same key format, holding wrappers for camera state events.
    /// </summary>
    private Hashtable m_ProxyStateEventHandlers = new Hashtable();

    /// <summary>
    /// カメラの状態変化通知を受け取るハンドラを登録します。
    /// </summary>
    public uint EdsSetCameraStateEventHandler(IntPtr inCameraRef,
      uint inEvnet,
      EDSDK.EdsStateEventHandler inStateEventHandler,
      IntPtr inContext)
    {
      CheckThread();

      if (CanonProxy == null)
      {
        return EDSDKLib32.EDSDK32.EdsSetCameraStateEventHandler(inCameraRef, inEvnet, inStateEventHandler, inContext);
      }

      try
      {
        // Keys pair camera and event, so re-registering the same pair replaces rather than adds a
        // wrapper.
        string handlerKey = inCameraRef.ToString() + ":" + inEvnet.ToString();

        // A null lookup means no earlier wrapper for this pair, so there is nothing to free.
        if (m_ProxyStateEventHandlers[handlerKey] != null)
        {
          ((GCHandle)m_ProxyStateEventHandlers[handlerKey]).Free();
        }

        ProxyStateEventHandler proxyCallback = new ProxyStateEventHandler(inStateEventHandler);

        // The new handle replaces the entry before the inner registration is attempted.
        m_ProxyStateEventHandlers[handlerKey] = GCHandle.Alloc(proxyCallback);

        return CanonProxy.EdsSetCameraStateEventHandler(inCameraRef, inEvnet, proxyCallback.EventHandler, inContext);
      }
      catch (Exception exception)
      {
        throw new CanonProxyException(exception);
      }
    }
    #endregion
    #endregion
    #region エクステンションレイヤ
    #region Live View エクステンション
    //-----------------------------------------------------------------------
    // Μ手順
    // LiveView折默念プションAPIです。
    // DLventを受け取ってからEdsCreateImageRefを実行して下さい。画像が
    // ダウンロードされた場合も折默念プションイベントで通知します。
    //-----------------------------------------------------------------------

    /// <summary>
    /// Live Viewイメージを取得するためのイメージオブジェクトを生成します。
    /// 得られたイメージオブジェクトは通常の取得APIで取得できます。
    /// </summary>
    public uint EdsCreateEvfImageRef(IntPtr inStreamRef, out IntPtr outEvfImageRef)
    {
      // The stream is typically a memory stream created beforehand. It is forwarded with the out
      // reference to the chosen backend.
      CheckThread();

      if (CanonProxy == null)
      {
        return EDSDKLib32.EDSDK32.EdsCreateEvfImageRef(inStreamRef, out outEvfImageRef);
      }
      try
      {
        return CanonProxy.EdsCreateEvfImageRef(inStreamRef, out outEvfImageRef);
      }
      catch (Exception exception)
      {
        throw new CanonProxyException(exception);
      }
    }

    /// <summary>
    /// Live Viewイメージを取得します。
    /// Live View 状態によって形式が異なるため、 常にカメラプロパティを取
    /// 得して確認する必要があります。
    /// </summary>
    public uint EdsDownloadEvfImage(IntPtr inCameraRef, IntPtr outEvfImageRef)
    {
      // Fills an existing live-view image reference from EdsCreateEvfImageRef rather than
      // returning a new one.
      CheckThread();

      if (CanonProxy == null)
      {
        return EDSDKLib32.EDSDK32.EdsDownloadEvfImage(inCameraRef, outEvfImageRef);
      }
      try
      {
        return CanonProxy.EdsDownloadEvfImage(inCameraRef, outEvfImageRef);
      }
      catch (Exception exception)
      {
        throw new CanonProxyException(exception);
      }
    }
    #endregion
    #endregion
  }
}
