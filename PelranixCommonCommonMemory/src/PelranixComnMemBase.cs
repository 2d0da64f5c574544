/*
 * Wraps one shared memory area for a subclass, which supplies its id and write and read sizes
 * through the abstract getters used by Initialize. Initialize must run first, because it creates
 * the area whose handle the WelbeVio in comnMem keeps for every later read and write; Finalize
 * releases it. Single-attempt MemWrite and MemRead are wrapped by retry loops that sleep between
 * attempts, and by a polling loop with no limit. These loops share the ForceExit and
 * PollingSuspend flags, which another thread can set to make them stop early and return failure.
 */
using System.Text;

namespace Pelranix.Common.CommonMemory
{
    public abstract class PelranixComnMemBase
    {
        /// <summary>
        /// Waits are in milliseconds, used with Thread.Sleep; these seed the configurable retry
        /// settings, and MemClear always uses the read pair directly whatever the configured values
        /// are.
        /// </summary>
        protected const int DEFAULT_READ_RETRY_WAIT_TIME = 100;
        protected const int DEFAULT_READ_RETRY_COUNT = 10;
        protected const int DEFAULT_WRITE_RETRY_WAIT_TIME = 200;
        protected const int DEFAULT_WRITE_RETRY_COUNT = 5;
    
        /// <summary>
        /// Passed to every write as its overwrite flag.
        /// </summary>
        private bool overWrite = true;
        /// <summary>
        /// A negative value (the default -1) selects the plain native read or write; zero or above
        /// selects the native variant that takes this value as a wait time, see WelbeVio.Read and
        /// Write.
        /// </summary>
        private int exclusiveTimeWrite = -1;
        private int exclusiveTimeRead = -1;

        /// <summary>
        /// Holds the handle returned by Create, so one instance of this class works on one shared
        /// memory area.
        /// </summary>
        protected WelbeVio comnMem = new WelbeVio();

        private int readRetryWaitTime = DEFAULT_READ_RETRY_WAIT_TIME;
        private int readRetryCount = DEFAULT_READ_RETRY_COUNT;
        private int writeRetryWaitTime = DEFAULT_WRITE_RETRY_WAIT_TIME;
        private int writeRetryCount = DEFAULT_WRITE_RETRY_COUNT;

        /// <summary>
        /// Checked once per failed attempt by MemClear and by every retry and polling loop; while
        /// true they stop instead of trying again.
        /// </summary>
        private bool forceExit = false;
        /// <summary>
        /// Only MemReadInfinite checks this flag, so it ends a polling loop without affecting the
        /// bounded retries.
        /// </summary>
        private bool pollingSuspend = false;

        protected bool ForceExit
        {
            set 
            {
                this.forceExit = value;
            }
            get 
            {
                return this.forceExit;
            }
        }

        protected bool PollingSuspend
        {
            set
            {
                this.pollingSuspend = value;
            }
            get
            {
                return this.pollingSuspend;
            }
        }

        public PelranixComnMemBase()
        {
        }

        /// <summary>
        /// Replaces the four retry defaults; a zero count or wait has special meaning in
        /// MemWriteRetry and MemReadRetry.
        /// </summary>
        public PelranixComnMemBase(int readRetryWaitTime, int readRetryCount, int writeRetryWaitTime, int writeRetryCount)
        {
            this.readRetryWaitTime = readRetryWaitTime;
            this.readRetryCount = readRetryCount;
            this.writeRetryWaitTime = writeRetryWaitTime;
            this.writeRetryCount = writeRetryCount;
        }

        public bool Initialize()
        {
            // Init is called only when InitCheck reports false; an already initialized library is
            // used as is.
            if (false == comnMem.InitCheck())
            {
                if( false == comnMem.Init())
                {
                    return false;
                }
            }
            // Both sizes come from the subclass; a negative handle means no area was created, and
            // Finish is then called before reporting failure.
            int handle = comnMem.Create(GetId(), GetWriteMemSize(), GetReadMemSize());
            if (handle < 0)
            {
                comnMem.Finish();
                return false;
            }
            return true;
        }

        public bool Finalize()
        {
            // Release and Finish both run even when Release fails; the result is false if Release
            // failed, otherwise whatever Finish returned.
            bool result = comnMem.Release();
            bool result2 = comnMem.Finish();
            if (result == false)
            {
                return false;
            }
            return result2;
        }

        protected void MemClear()
        {
            int count = 0;
            int ret = 0;
            // Capacity equals the area's read size, which MemRead passes on as the read length;
            // what is read here is discarded.
            StringBuilder data = new StringBuilder(comnMem.GetMemSizeRead());

            while (true)
            {
                ret = MemRead(ref data);
                // Any result of zero or more ends the drain, unlike MemReadRetry, which needs a
                // positive result.
                if (ret >= 0)
                {
                    break;
                }
                if (ForceExit)
                {
                    break;
                }
                count++;
                // With the default count of 10 this allows 11 reads and 10 sleeps of 100 ms, about
                // one second, and then gives up without reporting anything.
                if (count > DEFAULT_READ_RETRY_COUNT)
                {
                    break;
                }
                System.Threading.Thread.Sleep(DEFAULT_READ_RETRY_WAIT_TIME);
            }
        }

        protected bool MemWriteRetry(string writeData)
        {
            return MemWriteRetry(writeData, writeRetryCount, writeRetryWaitTime);
        }

        protected bool MemWriteRetry(string writeData, int retryCount, int retryWaitTime)
        {
            //1回クリアしておかないと,書こうとしても書けない可能性（COMNMEMの仕様）がある
            MemClear();

            bool result = false;
            int retryCountTemp = 0;
            while(true)
            {
                bool ret = MemWrite(writeData);
                if(ret)
                {
                    result = true;
                    break;
                }
                if(ForceExit)
                {
                    break;
                }
                // A retryCount of zero skips the counter, so writing repeats until it succeeds or
                // ForceExit is set. Otherwise there are retryCount + 1 attempts: with count 5 and
                // wait 200 that is six writes and five 200 ms sleeps before returning false.
                if (0 != retryCount)
                {
                    retryCountTemp++;
                    if( retryCountTemp > retryCount )
                    {
                        break;
                    }
                }
                // A zero wait retries at once with no sleep.
                if (0 != retryWaitTime)
                {
                    System.Threading.Thread.Sleep(retryWaitTime);
                }
            }
            return result;
        }


        protected bool MemWrite(string writeData)
        {
            // Any native result other than SUCCESS counts as failure.
            int ret = comnMem.Write(writeData, this.OverWrite, this.ExclusiveTimeWrite);
            if (WelbeVio.PELRANIX_COMNMEM_RESULT_SUCCESS != ret)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Read only by Initialize, which passes the id and both sizes to Create.
        /// </summary>
        protected abstract string GetId();

        protected abstract int GetWriteMemSize();

        protected abstract int GetReadMemSize();

        public bool OverWrite
        {
            set 
            {
                this.overWrite = value;
            }
            get 
            {
                return overWrite;
            }
        }

        public int ExclusiveTimeWrite
        {
            set 
            {
                this.exclusiveTimeWrite = value;
            }
            get 
            {
                return exclusiveTimeWrite;
            }
        }

        public int ExclusiveTimeRead
        {
            set 
            {
                this.exclusiveTimeRead = value;
            }
            get 
            {
                return exclusiveTimeRead;
            }
        }



        protected int MemReadRetry(ref StringBuilder readData)
        {
            return MemReadRetry(ref readData, readRetryCount, readRetryWaitTime);
        }

        protected int MemReadRetry(ref StringBuilder readData, int retryCount, int retryWaitTime)
        {
            int ret = -1;
            int retryCountTemp = 0;
            while (true)
            {
                ret = MemRead(ref readData);
                // Only a positive result counts as data; zero or negative leads to a retry, and
                // every failure exit sets the result to -1 so callers see one failure value.
                if (ret > 0)
                {
                    break;
                }
                if (ForceExit)
                {
                    ret = -1;
                    break;
                }
                // Counting works as in MemWriteRetry: zero means unbounded, otherwise retryCount +
                // 1 reads; the defaults give 11 reads and 10 sleeps of 100 ms.
                if (0 != retryCount)
                {
                    retryCountTemp++;
                    if (retryCountTemp > retryCount)
                    {
                        ret = -1;
                        break;
                    }
                }
                if (0 != retryWaitTime)
                {
                    System.Threading.Thread.Sleep(retryWaitTime);
                }
            }

            return ret;
        }

        protected int MemRead(ref StringBuilder readData)
        {
            // The buffer's capacity is used as the read size, so callers must size the
            // StringBuilder first; ExclusiveTimeRead chooses between the plain and the timed
            // native read.
            return comnMem.Read(readData, readData.Capacity, this.ExclusiveTimeRead);
        }

        public int ReadRetryWaitTime
        {
            set
            {
                this.readRetryWaitTime = value;
            }
            get
            {
                return readRetryWaitTime;
            }
        }


        public int ReadRetryCount
        {
            set
            {
                this.readRetryCount = value;
            }
            get
            {
                return readRetryCount;
            }
        }

        public int WriteRetryWaitTime
        {
            set
            {
                this.writeRetryWaitTime = value;
            }
            get
            {
                return writeRetryWaitTime;
            }
        }


        public int WriteRetryCount
        {
            set
            {
                this.writeRetryCount = value;
            }
            get
            {
                return writeRetryCount;
            }
        }

        protected int MemReadInfinite(ref StringBuilder readData)
        {
            return MemReadInfinite(ref readData, readRetryWaitTime);
        }

        /// <summary>
        /// No retry limit: it returns only a positive read result, or -1 when ForceExit or
        /// PollingSuspend is found set after a failed read.
        /// </summary>
        protected int MemReadInfinite(ref StringBuilder readData, int retryWaitTime)
        {
            int ret = -1;

            while (true)
            {
                ret = MemRead(ref readData);
                if (ret > 0)
                {
                    return ret;
                }
                if (ForceExit || PollingSuspend)
                {
                    return -1;
                }
                // Sleeps even when retryWaitTime is zero, in which case Thread.Sleep(0) only gives
                // up the rest of the time slice.
                System.Threading.Thread.Sleep(retryWaitTime);
            }
        }
    }
}
