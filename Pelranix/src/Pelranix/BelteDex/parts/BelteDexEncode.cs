/*
 * Tracks which of three text encodings is selected and converts between menu labels, encoding
 * names and decoded text. DisplayItems builds labels with a one-character prefix that marks the
 * selected entry, and SetEncodeType or GetEncodeString(item) strip that prefix to find the entry
 * again. Each EncodeType value indexes both EncodeString and EncodingName. DocStreamSave must run
 * before GetDocEncodeString, because decoding reads the saved bytes.
 */
using System;
using System.Text;

namespace Pelranix.BelteDex.parts
{
    class BelteDexEncode
    {
        /// <summary>
        /// Both markers are one character long, so stripping ENCODE_MARK.Length characters also
        /// removes ENCODE_NOMARK.
        /// </summary>
        const String ENCODE_MARK = "＊";
        const String ENCODE_NOMARK = "　";

        /// <summary>
        /// Each value's ordinal indexes EncodeString and EncodingName, so the order of the enum and
        /// both arrays must match.
        /// </summary>
        enum EncodeType{
             UTF8 ,
             SHIFT_JIS,
             EUC,
         }
        String[] EncodeString = { "ＵＴＦ－８", "シフトＪＩＳ", "ＥＵＣ" };

        String[] EncodingName = { "utf-8", "shift_jis", "euc-jp" };
        
        EncodeType BrowserEncodeType;
        
        /// <summary>
        /// Stays null until DocStreamSave is called; decoding before that throws
        /// ArgumentNullException.
        /// </summary>
        byte[] BelteDexEncodeStream;

        public BelteDexEncode()
        {
            this.BrowserEncodeType = EncodeType.UTF8;
        }
        /// <summary>
        /// Matches the name exactly and is case-sensitive, so "UTF-8" or an unknown name selects
        /// UTF8.
        /// </summary>
        public void SetDefaultEncodeType(String encode)
        {
            this.BrowserEncodeType = GetEncodeTypeByEncoding(encode);
        }
        public void DocStreamSave(byte[] stream)
        {
            this.BelteDexEncodeStream = stream;
        }
        public String[] DisplayItems()
        {
            String[] returnValue = new String[EncodeString.Length];
            for (int i = 0; i < EncodeString.Length; i++)
            {
                if (i == (int)BrowserEncodeType)
                {
                    returnValue[i] =  ENCODE_MARK + EncodeString[i];
                }
                else
                {
                    returnValue[i] = ENCODE_NOMARK + EncodeString[i];
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Text without a prefix gets ENCODE_MARK added so GetEncodeType strips the right
        /// character. For example, "ＥＵＣ" becomes "＊ＥＵＣ" and selects EUC. An empty string throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public void SetEncodeType(String value)
        {
            String Header = value.Substring(0, ENCODE_MARK.Length);
            if (Header == ENCODE_MARK || Header == ENCODE_NOMARK)
            {
                this.BrowserEncodeType = GetEncodeType(value);
            }
            else
            {
                this.BrowserEncodeType = GetEncodeType(ENCODE_MARK + value);
            }
        }
        /// <summary>
        /// Accepts any name Encoding.GetEncoding knows, not only the three listed; an unknown name
        /// throws ArgumentException.
        /// </summary>
        public String GetDocEncodeString(String encode)
        {
            System.Text.Encoding target = System.Text.Encoding.GetEncoding(encode);
            return target.GetString(BelteDexEncodeStream);
        }
        public String GetEncodeString(String item)
        {
            return EncodingName[(int)GetEncodeType(item)];
        }
        /// <summary>
        /// Indices outside 0 to 2 throw IndexOutOfRangeException.
        /// </summary>
        public String GetEncodeString(int type)
        {
            return EncodingName[type];
        }
        public String GetEncodeString()
        {
            return EncodingName[(int)this.BrowserEncodeType];
        }
        EncodeType GetEncodeTypeByEncoding(String Encoding)
        {
            for (int i = 0; i < EncodingName.Length; i++)
            {
                if (Encoding == EncodingName[i])
                {
                    return (EncodeType)i;
                }
            }
            return EncodeType.UTF8;
        }
        /// <summary>
        /// Expects a one-character prefix; a label matching no entry falls back to UTF8.
        /// </summary>
        EncodeType GetEncodeType(String item)
        {
            String Header = item.Substring(ENCODE_MARK.Length);
            for (int i = 0; i < EncodeString.Length; i++)
            {
                if (Header == EncodeString[i])
                {
                    return (EncodeType)i;
                }
            }
            return EncodeType.UTF8;
        }

    }
}
