/*
 * Adds blocking and thread-based send and receive on top of the base class retry loops, and needs
 * Initialize to have succeeded so the handle and sizes are valid. The Sync methods run on the
 * caller's thread: a write goes through MemWriteRetry, a read allocates a buffer of the area's
 * read size and uses MemReadRetry or MemReadInfinite, and failure comes back as false or null.
 * Each Async method starts a new thread that runs the matching Sync method and hands the result to
 * a callback on that thread. ThreadExit and SuspendReadInfinite stop running loops by raising the
 * shared ForceExit or PollingSuspend flag for a fixed time and then clearing it.
 */
using System.Text;

namespace Pelranix.Common.CommonMemory
{
    public abstract class PelranixComnMemThreadBase : PelranixComnMemBase
    {
        //
        //Create空の初期化メソッド
        //
        public PelranixComnMemThreadBase()
        {
        }

        public PelranixComnMemThreadBase(int readRetryWaitTime, int readRetryCount, int writeRetryWaitTime, int writeRetryCount)
            : base(readRetryWaitTime, readRetryCount, writeRetryWaitTime, writeRetryCount)
        {
        }

        /// <summary>
        /// 共有メモリから読み込む場合に必要なバイトサイズを返却
        /// </summary>
        public int GetMemSizeRead()
        {
            // Asks the native side for the size bound to the current handle; every read buffer in
            // this class is sized with it.
            return comnMem.GetMemSizeRead();
        }

        //
        //共有メモリから書く場合に必要なバイトサイズを返却
        //
        public int GetMemSizeWrite()
        {
            return comnMem.GetMemSizeWrite();
        }

        //
        //同期送受信
        //
        public string SyncMemWriteAndRead(string writeData)
        {
            // A failed write returns null without reading; a failed read after a good write also
            // returns null, so callers can't tell the two apart.
            bool result = SyncMemWrite(writeData);
            if (false == result)
            {
                return null;
            }
            return SyncMemRead();
        }

        //
        //同期送信
        //
        public bool SyncMemWrite(string writeData)
        {
            return MemWriteRetry(writeData);
        }

        //
        //同期受信
        //
        public string SyncMemRead()
        {
            StringBuilder readData = new StringBuilder(GetMemSizeRead());
            int result = MemReadRetry(ref readData);
            // MemReadRetry returns -1 for every failure, so this catches them all; a positive
            // result means readData holds the text.
            if (0 >= result)
            {
                return null;
            }
            return readData.ToString();
        }

        //
        //同期受信inifinite
        //
        public string SyncMemReadInfinite()
        {
            StringBuilder readData = new StringBuilder(GetMemSizeRead());
            // Blocks until data arrives, or returns null once ForceExit or PollingSuspend is set.
            int result = MemReadInfinite(ref readData);
            if (0 >= result)
            {
                return null;
            }
            return readData.ToString();
        }

        //
        // 非同期送受信
        // 　Lockを掛けないと共有メモリを混ざる可能性があるので外部ユーザは非同期処理しないこと
        //
        public delegate void PelranixComnMemStringCallback(string str);

        public void AsyncMemWriteAndRead(string writeData, PelranixComnMemStringCallback responseCallback)
        {
            // 送信後のレスポンス受信する場合非同期にしないと、送受信の間にロックをかけないと共有メモリを混ざる可能性がある
            WriteStringCallbackStruct callBackInfo = new WriteStringCallbackStruct(writeData, responseCallback);
            // Thread.Start takes a single object, so the data and callback travel together in a
            // WriteStringCallbackStruct. This is a foreground thread, so an exchange still
            // retrying can keep the process running.
            System.Threading.Thread thread = new System.Threading.Thread(MemWriteAndReadThread);
            thread.Start(callBackInfo);
        }

        /// <summary>
        /// Holder for the arguments of one AsyncMemWriteAndRead call, cast back from object in
        /// MemWriteAndReadThread.
        /// </summary>
        private class WriteStringCallbackStruct
        {
            private string writeData;
            private PelranixComnMemStringCallback callback;

            public WriteStringCallbackStruct(string writeData, PelranixComnMemStringCallback callback)
            {
                this.writeData = writeData;
                this.callback = callback;
            }

            public string WriteData
            {
                set { this.writeData = value; }
                get { return this.writeData; }
            }
            public PelranixComnMemStringCallback Callback
            {
                set { this.callback = value; }
                get { return this.callback; }
            }
        }

        private void MemWriteAndReadThread(object obj)
        {
            WriteStringCallbackStruct callBackInfo = (WriteStringCallbackStruct)obj;
            string res = SyncMemWriteAndRead(callBackInfo.WriteData);
            // On failure the callback is not called at all, so the caller gets no signal that the
            // exchange failed.
            if(null == res)
            {
                //失敗
                return;
            }
            // A null callback is allowed; the exchange still runs and its response is dropped.
            if (null != callBackInfo.Callback)
            {
                callBackInfo.Callback(res);
            }   
        }

        //
        //非同期送受信
        //　レスポンスはくるかどうか分からない場合呼ぶ
        //　ForceExit機能で強制的にこのスレッドで走っているポーリングを終了させられる
        //
        public delegate void PelranixComnMemBoolCallback(bool boolean);

        public void AsyncMemWrite(string writeData, PelranixComnMemBoolCallback resultCallback)
        {
            WriteBoolCallbackStruct callBackInfo = new WriteBoolCallbackStruct(writeData, resultCallback);
            // As in AsyncMemWriteAndRead, each call gets its own foreground thread carrying a
            // WriteBoolCallbackStruct.
            System.Threading.Thread thread = new System.Threading.Thread(MemWriteThread);
            thread.Start(callBackInfo);
        }

        private class WriteBoolCallbackStruct
        {
            private string writeData;
            private PelranixComnMemBoolCallback callback;

            public WriteBoolCallbackStruct(string writeData, PelranixComnMemBoolCallback callback)
            {
                this.writeData = writeData;
                this.callback = callback;
            }

            public string WriteData
            {
                set { this.writeData = value; }
                get { return this.writeData; }
            }
            public PelranixComnMemBoolCallback Callback
            {
                set { this.callback = value; }
                get { return this.callback; }
            }
        }

        private void MemWriteThread(object obj)
        {
            WriteBoolCallbackStruct callBackInfo = (WriteBoolCallbackStruct)obj;
            bool result = SyncMemWrite(callBackInfo.WriteData);
            // Unlike the read variants, the callback also runs on failure, receiving false.
            if (null != callBackInfo.Callback)
            {
                callBackInfo.Callback(result);
            }
        }

        //
        //非同期受信
        //　受信のみメソッド
        //　ForceExit機能で強制的にこのスレッドで走っているポーリングを終了させられる
        //⇒複数回使用する場合、SuspendReadInfiniteで無限ポーリングを終了させてから再度AsyncMemReadInfinite等呼ぶこと！
        //
        public void AsyncMemRead(PelranixComnMemStringCallback readCallback)
        {
            // Runs one bounded SyncMemRead on a new thread; the callback is called only for a
            // non-null result.
            System.Threading.Thread thread = new System.Threading.Thread(MemReadThread);
            thread.Start(readCallback);
        }

        private void MemReadThread(object obj)
        {
            PelranixComnMemStringCallback resCallback = (PelranixComnMemStringCallback)obj;
            string result = SyncMemRead();
            if (null == result)
            {
                //失敗
                return;
            }
            if (null != resCallback)
            {
                resCallback(result);
            }
        }

        //
        //非同期受信Infinite
        //　受信のみメソッド
        //　ForceExit機能で強制的にこのスレッドで走っているポーリングを終了させられる
        //⇒複数回使用する場合、SuspendReadInfiniteで無限ポーリングを終了させてから再度AsyncMemReadInfinite等呼ぶこと！
        //
        public void AsyncMemReadInfinite(PelranixComnMemStringCallback readCallback)
        {
            System.Threading.Thread thread = new System.Threading.Thread(MemReadThreadInfinite);
            // A background thread, so an endless poll does not keep the process alive once the
            // foreground threads have ended.
            thread.IsBackground = true;
            thread.Start(readCallback);
        }

        private void MemReadThreadInfinite(object obj)
        {
            PelranixComnMemStringCallback resCallback = (PelranixComnMemStringCallback)obj;
            string result = SyncMemReadInfinite();
            // The infinite read otherwise returns only with data, so null here means the poll was
            // stopped by ForceExit or PollingSuspend.
            if (null == result)
            {
                //失敗
                return;
            }
            if (null != resCallback)
            {
                resCallback(result);
            }
        }

        //
        //スレッドを強制的に終わらせる
        //ーAsyncMemWriteAndReadなどのRetry中の場合のみ有効
        //
        public void ThreadExit()
        {
            // ForceExit is shared by every loop of this instance, so all retrying threads stop,
            // not just one. With the default waits of 100 and 200 ms the flag stays set for 300
            // ms, the longer wait plus 100, and the caller blocks for that time.
            ForceExit = true;
            System.Threading.Thread.Sleep((this.ReadRetryWaitTime > this.WriteRetryWaitTime) ? this.ReadRetryWaitTime + 100 : this.WriteRetryWaitTime + 100); //スレッドが終わるまで待つ
            ForceExit = false;
        }

        //
        //無限Pollingのみ有効
        //
        public void SuspendReadInfinite()
        {
            // Only MemReadInfinite checks this flag; holding it for ReadRetryWaitTime + 100 ms,
            // 200 ms by default, lets a loop sleeping ReadRetryWaitTime wake and see it before it
            // is cleared.
            PollingSuspend = true;
            System.Threading.Thread.Sleep(this.ReadRetryWaitTime +100); //スレッドが終わるまで待つ
            PollingSuspend = false;
        }

    }
}
