/*
 * Sends text commands to a shared-memory channel and parses the text replies. Each command is
 * built as a name, an optional bracketed argument and a closing "\n". It is handed to the base
 * class's AsyncMemWriteAndRead together with a callback, or to SyncMemWriteAndRead where no
 * callback is taken. The overloads that take macro text append it after the command, after making
 * sure it ends with "\n". Replies are read either as a URL candidate list or as an exact OK or NG
 * line.
 */
namespace Pelranix.BelteDex.ComnMem
{
    using System;
    using System.Collections.Generic;
    using Pelranix.Common.CommonMemory;
    using Pelranix.BelteDex.Data;
    using log4net;

    public class BrowserToPelranix : PelranixComnMemThreadBase
    {
        /// <summary>
        /// Holds the command names and reply texts. Both sides of the channel must agree on them
        /// character for character.
        /// </summary>
        private class PelranixBTPRequest
        {
            public const string NOTICE_START_BROWSER = "StartBrowser";
            public const string NOTICE_END_BROWSER = "EndBrowser";
            public const string NOTICE_RESTART_BROWSER = "RestartBrowser";
            public const string NOTICE_SUSPEND_BROWSER = "SuspendBrowser";
            public const string REQUEST_URLCANDIDATES = "GetUrlCandidates";
            public const string RESPONSE_URLCANDIDATES = "UrlCandidates";
            public const string REQUEST_URLSTUDY = "StudyUrl";
            public const string REQUEST_KEYBOARD = "LoadCfgNc";
            public const string REQUEST_AUTOSCAN = "ToggleAutoScan";
            /// <summary>
            /// The trailing "\n" is part of each reply, so a reply only counts as OK or NG when it
            /// matches with that newline.
            /// </summary>
            public const string RESPONSE_OK = "OK\n";
            public const string RESPONSE_NG = "NG\n";
        }

        protected static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Caps the candidate count that is requested. Out-of-range requests are raised or lowered
        /// to this value.
        /// </summary>
        protected const int MAX_URLCANDIDATE_COUNT = 100;

        public const string MEMORY_ID = "BrowserToPelranix";

        /// <summary>
        /// Names the shared memory that GetId reports to the base class. It is fixed for the life
        /// of the object.
        /// </summary>
        private string memoryId;

        public BrowserToPelranix()
            : base()
        {
            this.memoryId = MEMORY_ID;
        }


        /// <summary>
        /// Lets a caller use a memory name other than MEMORY_ID, for example to open a second
        /// channel.
        /// </summary>
        public BrowserToPelranix(string memoryId)
        {
            this.memoryId = memoryId;
        }

        protected override string GetId()
        {
            return memoryId;
        }

        /// <summary>
        /// Read buffer of 10 KiB (10240). Its write size of 0 is reported separately by
        /// GetWriteMemSize.
        /// </summary>
        protected override int GetReadMemSize()
        {
            return 1024 * 10;
        }

        protected override int GetWriteMemSize()
        {
            return 0;
        }

        /// <summary>
        /// URL候補取得を要求する。非同期URNで結果を返す。
        /// </summary>
        public void UrlCandidates(int candidatesCount, PelranixComnMemStringCallback callback)
        {
            String requestData = MakeUrlCandidateString(candidatesCount);
            log.Info("write URL候補取得要求<" + requestData + ">");

            AsyncMemWriteAndRead(requestData, callback);
        }

        /// <summary>
        /// Examples: a count of 20 gives "GetUrlCandidates(20)\n", while 0, −5 and 150 all give
        /// "GetUrlCandidates(100)\n".
        /// </summary>
        private static String MakeUrlCandidateString(int candidateCount)
        {
            if (candidateCount <= 0 || candidateCount > MAX_URLCANDIDATE_COUNT)
            {
                candidateCount = MAX_URLCANDIDATE_COUNT;
            }
            String data = PelranixBTPRequest.REQUEST_URLCANDIDATES + "(" + candidateCount.ToString() + ")" + "\n"; //文末の"\n"をお忘れなく
            return data;
        }

        /// <summary>
        /// 受け取った文字列がURL候補返信かどうか調べる。
        /// </summary>
        public bool IsResponseUrlCandidate(String candidateData)
        {
            // Null counts as "not a candidate reply" rather than throwing, so AnalysisUrlCandidate
            // can hand any reply straight to this method.
            if (candidateData == null)
            {
                return false;
            }

            // A prefix test, so any text that starts with "UrlCandidates" is accepted. The header
            // line itself may carry more text after the name.
            if (candidateData.StartsWith(PelranixBTPRequest.RESPONSE_URLCANDIDATES))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// ＵＲＬ候補を読み解く。読み解けない文字列なら、nullを返す。
        /// 読み解けた場合は、空のリストもありえる。
        /// UrlCandidates
        /// TITLE	URL
        /// ：
        /// </summary>
        /// <param name="candidateData"></param>
        public List<UrlInfo> AnalysisUrlCandidate(String candidateData)
        {
            // Null means the reply is not a candidate list at all. An empty list means it was a
            // candidate list with no usable entries.
            if (IsResponseUrlCandidate(candidateData) == false)
            {
                return null;
            }

            // Splitting on "\n" leaves the header as the first element and an empty string after
            // the last newline. Neither contains a tab, so the check below drops both.
            String[] strArray = candidateData.Split('\n');
            List<UrlInfo> infoList;
            infoList = new List<UrlInfo>();

            foreach (String str in strArray)
            {


                String[] pairStrArray = str.Split('\t');
                // Only lines with exactly one tab become entries. Lines with no tab, or with two
                // or more tabs, are skipped without notice. For example,
                // "UrlCandidates\nTop\tx\nbad\n" yields one UrlInfo with title "Top" and url "x".
                // Entries keep the order of the reply.
                if (pairStrArray.Length == 2)
                {
                    UrlInfo urlInfo = new UrlInfo(pairStrArray[0], pairStrArray[1]);
                    infoList.Add(urlInfo);
                }
            }

            return infoList;
        }

        /// <summary>
        /// ＵＲＬ学習を要求する。非同期URNでnullを返す
        /// </summary>
        public void UrlStudy(UrlInfo urlStudyInfo, PelranixComnMemStringCallback callback)
        {

            String requestData;
            requestData = MakeUrlStudyString(urlStudyInfo);
            log.Info("write URL履歴学習要求<" + requestData + ">");

            AsyncMemWriteAndRead(requestData, callback);
        }

        private String MakeUrlStudyString(UrlInfo urlInfo)
        {
            // Title and Url must not be null. Tabs are removed because a single tab separates the
            // two fields inside the brackets.
            String title = urlInfo.Title.Replace("\t", ""); //タブを指定されると困るので。
            String url = urlInfo.Url.Replace("\t", ""); //タブを指定されると困るので。
            String requestData;
            // For title "A" and url "x" this gives "StudyUrl(A\tx)\n".
            requestData = PelranixBTPRequest.REQUEST_URLSTUDY + "(" + title + "\t" + url + ")" + "\n"; //文末の"\n"をお忘れなく
            return requestData;
        }

        /// <summary>
        /// ブラウザ起動を要求する。非同期URNでnullを返す
        /// </summary>
        public void StartBrowser(String cfgFilename, PelranixComnMemStringCallback callback)
        {
            String requestData = MakeStartBrowserString(cfgFilename);
            log.Info("write ブラウザ起動通知<" + requestData + ">");
            AsyncMemWriteAndRead(requestData, callback);
        }

        private String MakeStartBrowserString(String cfgFilename)
        {
            // cfgFilename is placed between the brackets as it is. The name goes through no
            // escaping, so it should not contain ")" or "\n".
            String requestData = PelranixBTPRequest.NOTICE_START_BROWSER + "(" + cfgFilename + ")" + "\n";//文末の"\n"をお忘れなく
            return requestData;
        }

        /// <summary>
        /// ブラウザ終了を要求する。同期URNでnullを返す
        /// </summary>
        public void EndBrowser(String cfgFilename)
        {

            String requestData;
            requestData = MakeEndBrowserString(cfgFilename);
            log.Info("write ブラウザ終了通知<" + requestData + ">");
            // The synchronous path takes no callback, so any reply is not passed back to the
            // caller.
            SyncMemWriteAndRead(requestData);
        }

        public void EndBrowser(string macro, string cfgFilename)
        {
            // A non-empty macro gets a closing "\n" if it lacks one. A null or empty macro is left
            // as it is and adds nothing to the request, because concatenating null in C# yields
            // the other string.
            if (macro != null && macro != "" && !macro.EndsWith("\n"))
            {
                macro = macro + "\n";
            }

            String requestData = MakeEndBrowserString(cfgFilename);
            // The macro follows the end notice. For macro "A" and file "c" the request is
            // "EndBrowser(c)\nA\n".
            requestData = requestData + macro;

            log.Info("write ブラウザ終了通知<" + requestData + ">");
            SyncMemWriteAndRead(requestData);
        }



        private String MakeEndBrowserString(String cfgFilename)
        {
            String requestData = PelranixBTPRequest.NOTICE_END_BROWSER + "(" + cfgFilename + ")" + "\n";//文末の"\n"をお忘れなく
            return requestData;
        }

        /// <summary>
        /// ブラウザアクティブ状態を要求する。非同期URNでnullを返す
        /// </summary>
        public void RestartBrowser(String cfgFilename, PelranixComnMemStringCallback callback)
        {
            String requestData = MakeRestartBrowserString(cfgFilename);
            log.Info("write ブラウザアクティブ通知<" + requestData + ">");
            AsyncMemWriteAndRead(requestData, callback);
        }

        /// <summary>
        /// The same macro rule as EndBrowser applies, but the request is sent asynchronously and
        /// the reply goes to the callback.
        /// </summary>
        public void RestartBrowser(string macro, String cfgFilename, PelranixComnMemStringCallback callback)
        {
            if (macro != null && macro != "" && !macro.EndsWith("\n"))
            {
                macro = macro + "\n";
            }

            String requestData = MakeRestartBrowserString(cfgFilename);
            requestData = requestData + macro;

            log.Info("write ブラウザアクティブ通知<" + requestData + ">");
            AsyncMemWriteAndRead(requestData, callback);
        }

        /// <summary>
        /// Two commands go out in one write, the restart notice first and then the URL study line.
        /// The reply to this combined request goes to a single callback.
        /// </summary>
        public void RestartBrowserUrlStudy(String cfgFilename, UrlInfo urlInfo, PelranixComnMemStringCallback callback)
        {
            String requestData = "";
            requestData += MakeRestartBrowserString(cfgFilename);
            requestData += MakeUrlStudyString(urlInfo);

            log.Info("write ブラウザアクティブ通知、URL履歴学習要求<" + requestData + ">");
            AsyncMemWriteAndRead(requestData, callback);

        }

        public void RestartBrowserUrlStudy(string macro, String cfgFilename, UrlInfo urlInfo, PelranixComnMemStringCallback callback)
        {
            if (macro != null && macro != "" && !macro.EndsWith("\n"))
            {
                macro = macro + "\n";
            }

            String requestData = "";
            requestData += MakeRestartBrowserString(cfgFilename);
            // The macro goes between the two commands, so the order is "RestartBrowser(c)\n", then
            // the macro, then "StudyUrl(...)\n".
            requestData = requestData + macro;
            requestData += MakeUrlStudyString(urlInfo);

            log.Info("write ブラウザアクティブ通知、URL履歴学習要求<" + requestData + ">");
            AsyncMemWriteAndRead(requestData, callback);

        }


        private String MakeRestartBrowserString(String cfgFilename)
        {
            String requestData = PelranixBTPRequest.NOTICE_RESTART_BROWSER + "(" + cfgFilename + ")" + "\n";//文末の"\n"をお忘れなく
            return requestData;
        }

        /// <summary>
        /// ブラウザ非アクティブ状態を要求する。非同期URNでnullを返す
        /// </summary>
        public void SuspendBrowser(String cfgFilename, PelranixComnMemStringCallback callback)
        {

            String requestData = MakeSuspendBrowserString(cfgFilename);
            log.Info("write ブラウザ非アクティブ通知<" + requestData + ">");
            AsyncMemWriteAndRead(requestData, callback);
        }

        /// <summary>
        /// The macro follows the suspend notice, with a "\n" added when it is missing.
        /// </summary>
        public void SuspendBrowser(string macro, String cfgFilename, PelranixComnMemStringCallback callback)
        {
            if (macro != null && macro != "" && !macro.EndsWith("\n"))
            {
                macro = macro + "\n";
            }

            String requestData = MakeSuspendBrowserString(cfgFilename);
            requestData = requestData + macro;

            log.Info("write ブラウザ非アクティブ通知<" + requestData + ">");
            AsyncMemWriteAndRead(requestData, callback);

        }


        private String MakeSuspendBrowserString(String cfgFilename)
        {
            String requestData = PelranixBTPRequest.NOTICE_SUSPEND_BROWSER + "(" + cfgFilename + ")" + "\n";//文末の"\n"をお忘れなく
            return requestData;
        }

        /// <summary>
        /// キーボード表示要求、非同期URNでnullを返す。
        /// </summary>
        public void KeyboardDisplay(String cfgFilename, PelranixComnMemStringCallback callback)
        {
            String requestData = MakeKeyboardDisplayString(cfgFilename);
            log.Info("write キーボード表示要求<" + requestData + ">");
            AsyncMemWriteAndRead(requestData, callback);
        }

        private String MakeKeyboardDisplayString(String cfgFilename)
        {
            // The newline is added separately here, but the result has the same "Name(arg)\n"
            // shape as the other commands.
            String requestData = PelranixBTPRequest.REQUEST_KEYBOARD + "(" + cfgFilename + ")";
            return requestData + "\n";
        }

        /// <summary>
        /// AUTOスキャン要求、非同期URNでnullを返す。
        /// </summary>
        public void RequestAutoScan(PelranixComnMemStringCallback callback)
        {
            String requestData = MakeRequestAutoScanString();
            log.Info("write AUTOスキャンの要求<" + requestData + ">");
            AsyncMemWriteAndRead(requestData, callback);
        }

        /// <summary>
        /// Sends the same "ToggleAutoScan\n" command without a callback, through the synchronous
        /// path.
        /// </summary>
        public void RequestAutoScan()
        {
            String requestData = MakeRequestAutoScanString();
            log.Info("write AUTOスキャンの要求<" + requestData + ">");
            SyncMemWriteAndRead(requestData);
        }

        /// <summary>
        /// The macro is appended after "ToggleAutoScan\n" with the same newline rule, and the
        /// request is sent synchronously.
        /// </summary>
        public void RequestAutoScan(string macro, String cfgFilename)
        {
            if (macro != null && macro != "" && !macro.EndsWith("\n"))
            {
                macro = macro + "\n";
            }

            String requestData = MakeRequestAutoScanString();
            requestData = requestData + macro;
            log.Info("write ブラウザ終了通知<" + requestData + ">");
            SyncMemWriteAndRead(requestData);
        }


        /// <summary>
        /// This is the one command that has no bracketed argument.
        /// </summary>
        private String MakeRequestAutoScanString()
        {
            String requestData = PelranixBTPRequest.REQUEST_AUTOSCAN + "\n";//文末の"\n"をお忘れなく
            return requestData;
        }

        /// <summary>
        /// マクロ要求
        /// </summary>
        public void Macro(string macro, PelranixComnMemStringCallback callback)
        {
            // The macro text is sent exactly as given. Unlike the overloads that take a macro, no
            // "\n" is added here, so the caller must supply it.
            log.Info("write マクロ要求<" + macro + ">");
            AsyncMemWriteAndRead(macro, callback);
        }

        /// <summary>
        /// 受け取った文字列がOKNG返答であるかを判定する。
        /// </summary>
        public bool IsResponseOkng(String responseData)
        {
            if (responseData == null)
            {
                return false;
            }

            // An exact, whole-string match: "OK" without the newline, or "OK\r\n", is not
            // recognised.
            if (responseData.CompareTo(PelranixBTPRequest.RESPONSE_OK) == 0 || responseData.CompareTo(PelranixBTPRequest.RESPONSE_NG) == 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 受け取った応答文字列を解析して、trueかfalseを返す。
        /// </summary>
        public bool AnalysisOkng(string responseData)
        {
            // Any reply other than exactly "OK\n" or "NG\n" throws ArgumentException, null
            // included, so callers may check with IsResponseOkng first. The result is true only
            // for "OK\n".
            if (IsResponseOkng(responseData) == false)
            {
                throw new System.ArgumentException("応答文字列でない");
            }
            if (responseData.CompareTo(PelranixBTPRequest.RESPONSE_OK) == 0)
            {
                return true;
            }
            return false;
        }
    }
}
