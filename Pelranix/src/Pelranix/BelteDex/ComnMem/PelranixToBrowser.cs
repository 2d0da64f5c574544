/*
 * Reads commands from the input program out of a shared-memory area opened under MEMORY_ID, which
 * has a 10 KB read size and a write size of 0, and answers them with an OK or NG line. A caller
 * starts IndicateRead and splits the received text with IndicateSplit. It then tests each piece
 * against the IsIndicate methods and, for a command that carries a value, takes that value out
 * with the matching Analysis method. Finally it replies with SyncWriteResponse or
 * AsyncWriteResponse. Every test goes through IsIndicate and every value through AnalysisArgument,
 * so the framing rules live in those two helpers. The numeric and boolean parsers throw on a
 * malformed value rather than returning a flag.
 */
namespace Pelranix.BelteDex.ComnMem
{
    using System;
    using System.Globalization;
    using Pelranix.Common.CommonMemory;
    using log4net;

    /// <summary>
    /// Receives the host program's commands to the browser through the shared memory named by the
    /// id, and writes the OK/NG reply. Commands take the form "Name(argument)\n", or "Name\n" when
    /// they have no argument.
    /// </summary>
    public class PelranixToBrowser : PelranixComnMemThreadBase
    {
        /// <summary>
        /// IsIndicate compares against these names case-sensitively. Each name must match whole or
        /// be followed by "(". The two replies end in "\n", the same framing the commands use.
        /// </summary>
        private class PelranixPTBIndicate
        {
            public const string INDICATE_EXIT = "Exit";
            public const string INDICATE_STARTSCAN = "StartScan";
            public const string INDICATE_STOPSCAN = "StopScan";
            public const string INDICATE_GOTOPMENU = "GoTopMenu";
            public const string INDICATE_EVENTCLICK = "EventClick";
            public const string INDICATE_EVENTBACK = "EventBack";
            public const string INDICATE_EVENTNEXT = "EventNext";
            public const string INDICATE_EVENTURL = "EventUrl";
            public const string INDICATE_SETSCANSPEED = "SetScanSpeed";
            public const string INDICATE_SETTIMERSAMEGROUP = "SetTimerSameGroup";
            public const string INDICATE_SETTIMERWAIT = "SetTimerWait";
            public const string INDICATE_SETFONTSIZE = "SetFontSize";
            public const string INDICATE_SETBOLD = "SetBold";
            public const string INDICATE_SETMACROATEND = "SetMacroAtEnd";
            public const string INDICATE_SETMACROATINPUT = "SetMacroAtInput";
            public const string INDICATE_SETMACROATINPUTEND = "SetMacroAtInputEnd";
            public const string RESPONSE_OK = "OK\n";
            public const string RESPONSE_NG = "NG\n";
        }

        /// <summary>
        /// There is one logger for the class, named after the type that GetCurrentMethod reports,
        /// and every instance shares it.
        /// </summary>
        protected static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// GetId hands this name to the base class to open the shared area, so the program on the
        /// other side has to open the same name to reach this channel.
        /// </summary>
        public const string MEMORY_ID = "PelranixToBrowser";

        protected override string GetId()
        {
            return MEMORY_ID;
        }

        protected override int GetReadMemSize()
        {
            // The read area is 1024 × 10 = 10240 bytes.
            return 1024 * 10;
        }

        protected override int GetWriteMemSize()
        {
            return 0;
        }

        /// <summary>
        /// 指示の受信を待つ。受信すると非同期でcallbackを呼ぶ。
        /// </summary>
        public void IndicateRead(PelranixComnMemStringCallback callback)
        {
            // The received text reaches the callback, not a return value, so splitting, matching
            // and replying happen from there.
            AsyncMemReadInfinite(callback);
        }

        /// <summary>
        /// 受信した文字列を指示ごとに分ける。指示は"\n"で終わる。
        /// </summary>
        public string[] IndicateSplit(string receiveData)
        {
            // A null receive comes back as null rather than as an empty array, so the caller has
            // to test for it before looping.
            if (receiveData == null)
            {
                return null;
            }
            // Each command ends in "\n", so a well-formed batch leaves an empty last piece. For
            // example, "StartScan\nSetBold(true)\n" gives "StartScan", "SetBold(true)" and "", and
            // that empty piece matches no IsIndicate test.
            return receiveData.Split('\n');
        }

        /// <summary>
        /// 応答を同期で書き込む。
        /// </summary>
        public bool SyncWriteResponse(bool okng)
        {
            // The reply is logged before it is written, so the log shows it even when SyncMemWrite
            // reports failure with false.
            string responseData = MakeResponseString(okng);
            log.Info("write 応答<" + responseData + ">");
            return SyncMemWrite(responseData);
        }

        /// <summary>
        /// 応答を非同期で書き込む。
        /// </summary>
        public void AsyncWriteResponse(bool okng, PelranixComnMemBoolCallback callback)
        {
            // Sends the same reply as SyncWriteResponse, but the outcome of the write reaches the
            // callback instead of being returned.
            string responseData = MakeResponseString(okng);
            log.Info("write 応答<" + responseData + ">");
            AsyncMemWrite(responseData, callback);
        }

        private static string MakeResponseString(bool okng)
        {
            return okng ? PelranixPTBIndicate.RESPONSE_OK : PelranixPTBIndicate.RESPONSE_NG;
        }

        private static bool IsIndicate(string indicate, string name)
        {
            // A null piece matches nothing. The test is exact and case-sensitive, so "exit"
            // matches no command, and neither does "Exit\r" from a sender that ends lines with
            // "\r\n".
            if (indicate == null)
            {
                return false;
            }
            // The "(" is part of the test, so "SetMacroAtInput" does not match "SetMacroAtInputEnd(".
            return indicate == name || indicate.StartsWith(name + "(");
        }

        /// <summary>
        /// 指示の括弧の中を取り出す。括弧がなければ空文字を返す。
        /// </summary>
        private static string AnalysisArgument(string indicate)
        {
            int start = indicate.IndexOf('(');
            int end = indicate.LastIndexOf(')');
            if (start < 0 || end <= start)
            {
                return "";
            }
            return indicate.Substring(start + 1, end - start - 1);
        }

        public bool IsIndicateExit(string indicate)
        {
            return IsIndicate(indicate, PelranixPTBIndicate.INDICATE_EXIT);
        }

        public bool IsIndicateStartScan(string indicate)
        {
            return IsIndicate(indicate, PelranixPTBIndicate.INDICATE_STARTSCAN);
        }

        public bool IsIndicateStopScan(string indicate)
        {
            return IsIndicate(indicate, PelranixPTBIndicate.INDICATE_STOPSCAN);
        }

        public bool IsIndicateGoTopMenu(string indicate)
        {
            return IsIndicate(indicate, PelranixPTBIndicate.INDICATE_GOTOPMENU);
        }

        public bool IsIndicateEventClick(string indicate)
        {
            return IsIndicate(indicate, PelranixPTBIndicate.INDICATE_EVENTCLICK);
        }

        public bool IsIndicateEventBack(string indicate)
        {
            return IsIndicate(indicate, PelranixPTBIndicate.INDICATE_EVENTBACK);
        }

        public bool IsIndicateEventNext(string indicate)
        {
            return IsIndicate(indicate, PelranixPTBIndicate.INDICATE_EVENTNEXT);
        }

        public bool IsIndicateEventUrl(string indicate)
        {
            return IsIndicate(indicate, PelranixPTBIndicate.INDICATE_EVENTURL);
        }

        public string AnalysisEventUrl(string indicate)
        {
            return AnalysisArgument(indicate);
        }

        public bool IsIndicateSetScanSpeed(string indicate)
        {
            return IsIndicate(indicate, PelranixPTBIndicate.INDICATE_SETSCANSPEED);
        }

        /// <summary>
        /// 100ms単位の値。数値でなければ例外を投げる。
        /// </summary>
        public int AnalysisSetScanSpeed(string indicate)
        {
            // Parsed with the invariant culture and integer style, so surrounding spaces and a
            // sign are allowed: "SetScanSpeed( 15 )" gives 15. An empty or non-numeric argument
            // throws FormatException, and one beyond the Int32 range throws OverflowException. No
            // range is checked here.
            return Int32.Parse(AnalysisArgument(indicate), CultureInfo.InvariantCulture);
        }

        public bool IsIndicateSetTimerSameGroup(string indicate)
        {
            return IsIndicate(indicate, PelranixPTBIndicate.INDICATE_SETTIMERSAMEGROUP);
        }

        public int AnalysisSetTimerSameGroup(string indicate)
        {
            // Parses the same way as AnalysisSetScanSpeed, so a negative value such as
            // "SetTimerSameGroup(-1)" passes through unchecked.
            return Int32.Parse(AnalysisArgument(indicate), CultureInfo.InvariantCulture);
        }

        public bool IsIndicateSetTimerWait(string indicate)
        {
            return IsIndicate(indicate, PelranixPTBIndicate.INDICATE_SETTIMERWAIT);
        }

        public int AnalysisSetTimerWait(string indicate)
        {
            // Parses the same way as AnalysisSetScanSpeed: "SetTimerWait()" throws FormatException
            // because its argument is "".
            return Int32.Parse(AnalysisArgument(indicate), CultureInfo.InvariantCulture);
        }

        public bool IsIndicateSetFontSize(string indicate)
        {
            return IsIndicate(indicate, PelranixPTBIndicate.INDICATE_SETFONTSIZE);
        }

        public float AnalysisSetFontSize(string indicate)
        {
            // The invariant culture fixes "." as the decimal point whatever the system locale. The
            // default style also allows "," as a thousands separator, so "SetFontSize(10,5)" gives
            // 105, not 10.5.
            return Single.Parse(AnalysisArgument(indicate), CultureInfo.InvariantCulture);
        }

        public bool IsIndicateSetBold(string indicate)
        {
            return IsIndicate(indicate, PelranixPTBIndicate.INDICATE_SETBOLD);
        }

        public bool AnalysisSetBold(string indicate)
        {
            // Boolean.Parse ignores case and surrounding white space, so "SetBold(TRUE)" gives
            // true, but "1", "0" or "" throws FormatException.
            return Boolean.Parse(AnalysisArgument(indicate));
        }

        public bool IsIndicateSetMacroAtEnd(string indicate)
        {
            return IsIndicate(indicate, PelranixPTBIndicate.INDICATE_SETMACROATEND);
        }

        public string AnalysisSetMacroAtEnd(string indicate)
        {
            // The macro text comes back unparsed. It is "" both when the parentheses are empty and
            // when they are missing, and the two cases cannot be told apart.
            return AnalysisArgument(indicate);
        }

        public bool IsIndicateSetMacroAtInput(string indicate)
        {
            return IsIndicate(indicate, PelranixPTBIndicate.INDICATE_SETMACROATINPUT);
        }

        public string AnalysisSetMacroAtInput(string indicate)
        {
            return AnalysisArgument(indicate);
        }

        public bool IsIndicateSetMacroAtInputEnd(string indicate)
        {
            return IsIndicate(indicate, PelranixPTBIndicate.INDICATE_SETMACROATINPUTEND);
        }

        public string AnalysisSetMacroAtInputEnd(string indicate)
        {
            return AnalysisArgument(indicate);
        }
    }
}
