/*
 * Thin managed wrapper over a native shared memory library called through P/Invoke. The instance
 * keeps the handle returned by the last Create and passes it to every size, read, write, append
 * and release call, so Create must succeed before those are used. Overloads that take a wait time
 * call the plain native function when it is negative and otherwise the Ex variant with that wait.
 * InitCheck, Init and Finish act on the library as a whole and take no handle.
 */
using System.Text;
using System.Runtime.InteropServices;

namespace Pelranix.Common.CommonMemory
{
    public class WelbeVio
    {
        /// <summary>
        /// Default marshalling applies: bool results use the four-byte Win32 BOOL form, and
        /// StringBuilder arguments are marshalled in and out so the native side can fill them.
        /// </summary>
        [DllImport("PelranixComnMem.dll")]
        private static extern bool PelranixMemInitCheck();

        [DllImport("PelranixComnMem.dll")]
        private static extern bool PelranixMemInit();

        [DllImport("PelranixComnMem.dll")]
        private static extern bool PelranixMemFinish();

        [DllImport("PelranixComnMem.dll")]
        private static extern int PelranixMemCreate(string id);

        /// <summary>
        /// The base class passes its write size as memSize1 and its read size as memSize2.
        /// </summary>
        [DllImport("PelranixComnMem.dll")]
        private static extern int PelranixMemCreateEx(string id, int memSize1, int memSize2);

        [DllImport("PelranixComnMem.dll")]
        private static extern bool PelranixMemRelease(int handler);

        [DllImport("PelranixComnMem.dll")]
        private static extern int PelranixGetMemSizeRead(int handler);

        [DllImport("PelranixComnMem.dll")]
        private static extern int PelranixGetMemSizeWrite(int handler);

        [DllImport("PelranixComnMem.dll")]
        private static extern int PelranixMemRead(int handler, StringBuilder readData, int readSize);

        [DllImport("PelranixComnMem.dll")]
        private static extern int PelranixMemReadEx(int handler, StringBuilder readData, int readSize, int waitTime);

        [DllImport("PelranixComnMem.dll")]
        private static extern int PelranixMemWrite(int handler, string writeData, bool overWrite);

        [DllImport("PelranixComnMem.dll")]
        private static extern int PelranixMemWriteEx(int handler, string writeData, bool overWrite, int waitTime);

        [DllImport("PelranixComnMem.dll")]
        private static extern bool PelranixMemAppend(int handler, string writeData);

        [DllImport("PelranixComnMem.dll")]
        private static extern bool PelranixMemAppendEx(int handler, string writeData, int waitTime);

        /// <summary>
        /// The base class compares write results with SUCCESS; read results are checked only for
        /// their sign.
        /// </summary>
        public const int PELRANIX_COMNMEM_RESULT_SUCCESS           = 0;
        public const int PELRANIX_COMNMEM_RESULT_FAILURE           = 1;
        public const int PELRANIX_COMNMEM_RESULT_READWAIT          = 2;
        /// <summary>
        /// Set by each Create, including a failed one, whose negative result is stored too; zero
        /// until the first Create.
        /// </summary>
        private int handler;

        //
        //Create空の初期化メソッド
        //
        public WelbeVio()
        {
        }

        public bool InitCheck()
        {
            return PelranixMemInitCheck();
        }

        public bool Init()
        {
            return PelranixMemInit();
        }

        public bool Finish()
        {
            return PelranixMemFinish();
        }

        public int Create(string id)
        {
            handler = PelranixMemCreate(id);

            return handler;
        }

        public int Create(string id, int memSize1, int memSize2)
        {
            handler = PelranixMemCreateEx(id, memSize1, memSize2);

            return handler;
        }

        public bool Release()
        {
            return PelranixMemRelease(handler);
        }

        public int GetMemSizeRead()
        {
            return PelranixGetMemSizeRead(handler);
        }

        public int GetMemSizeWrite()
        {
            return PelranixGetMemSizeWrite(handler);
        }

        public int Read(StringBuilder readData, int readSize)
        {
            return PelranixMemRead(handler, readData, readSize);
        }

        public int Read(StringBuilder readData, int readSize, int waitTime)
        {
            int result;

            // The base class default ExclusiveTimeRead of -1 takes this branch; 0 or more goes to
            // PelranixMemReadEx with that wait.
            if (0 > waitTime)
            {
                result = PelranixMemRead(handler, readData, readSize);
            }
            else
            {
                result = PelranixMemReadEx(handler, readData, readSize, waitTime);
            }
            
            return result;
        }

        public int Write(string writeData, bool overWrite)
        {
            return PelranixMemWrite(handler, writeData, overWrite);
        }

        public int Write(string writeData, bool overWrite, int waitTime)
        {
            int result;

            // As in Read: the default ExclusiveTimeWrite of -1 uses PelranixMemWrite, and 0 or
            // more uses PelranixMemWriteEx.
            if (0 > waitTime)
            {
                result = PelranixMemWrite(handler, writeData, overWrite);
            }
            else
            {
                result = PelranixMemWriteEx(handler, writeData, overWrite, waitTime);
            }

            return result;
        }

        public bool Append(string writeData)
        {
            return PelranixMemAppend(handler, writeData);
        }

        public bool Append(string writeData, int waitTime)
        {
            return PelranixMemAppendEx(handler, writeData, waitTime);
        }
    }
}
