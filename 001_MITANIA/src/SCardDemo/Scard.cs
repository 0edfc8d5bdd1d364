/*
 * Wraps the Windows PC/SC library winscard.dll and a second native library, MCSCM.dll, through
 * P/Invoke. It drives a smart card by sending command byte arrays through SCardTransmit. Instance
 * methods keep shared state in fields: the context and card handles, the reader names, and the
 * last native result in mSCRetVal. EnumerateReaders fills the reader list that GetReaderName
 * reads, while GetStatus, Disconnect and GetVersion use the stored card handle. The static methods
 * SCardEstablish and SCard_Connect return their handles to the caller instead, and WriteBinaryData
 * and WriteBinaryDataFargo take that card handle to load a key, authenticate and write one 16-byte
 * block per DataTable row.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.Runtime.InteropServices;
using System.Text;


namespace SCardDemo
{
    public class SCard
    {
        /// <summary>
        /// Native calls here return int, and comparing an int with this uint constant promotes both
        /// sides to long, so a result of 0 matches and any negative failure code does not.
        /// </summary>
        public const uint SCARD_S_SUCCESS = 0x00000000;
        public const int ERROR_INTERNAL_ERROR = 0x0000054F;

        public const int SCARD_SCOPE_SYSTEM = 2;

        /// <summary>
        /// Share modes for SCardConnect. SCard_Connect always asks for SCARD_SHARE_SHARED, so other
        /// processes can still open the same reader.
        /// </summary>
        public const uint SCARD_SHARE_EXCLUSIVE = 0x00000001;
        public const uint SCARD_SHARE_SHARED = 0x00000002;
        public const uint SCARD_SHARE_DIRECT = 0x00000003;

        /// <summary>
        /// These protocol values are bit flags that can be ORed. SCard_Connect offers T0 | T1 = 3
        /// and lets the card choose, while every send PCI in this class names T0 (1).
        /// </summary>
        public const uint SCARD_PROTOCOL_T0 = 0x00000001;
        public const uint SCARD_PROTOCOL_T1 = 0x00000002;
        public const uint SCARD_PROTOCOL_RAW = 0x00000004;

        /// <summary>
        /// Disposition codes for SCardDisconnect. The finalizer and Disconnect both pass
        /// SCARD_LEAVE_CARD.
        /// </summary>
        public const uint SCARD_LEAVE_CARD = 0x00000000;
        public const uint SCARD_RESET_CARD = 0x00000001;
        public const uint SCARD_UNPOWER_CARD = 0x00000002;
        public const uint SCARD_EJECT_CARD = 0x00000003;

        public const int FILE_DEVICE_SMARTCARD = 0x00000031;
        /// <summary>
        /// Worked value: 0x31 &lt;&lt; 16 = 0x310000 and 0x0801 &lt;&lt; 2 = 0x2004, giving
        /// 0x312004. GetVersion passes this as the control code.
        /// </summary>
        public const uint IOCTL_SCM_GET_VERSION = (FILE_DEVICE_SMARTCARD << 16) + (0x0801 << 2);

        public const int SCARD_CLASS_VENDOR_INFO = 1;
        public const int SCARD_CLASS_COMMUNICATIONS = 2;
        public const int SCARD_CLASS_PROTOCOL = 3;
        public const int SCARD_CLASS_POWER_MGMT = 4;
        public const int SCARD_CLASS_SECURITY = 5;
        public const int SCARD_CLASS_MECHANICAL = 6;
        public const int SCARD_CLASS_VENDOR_DEFINED = 7;
        public const int SCARD_CLASS_IFD_PROTOCOL = 8;
        public const int SCARD_CLASS_ICC_STATE = 9;
        public const int SCARD_CLASS_PERF = 0X7FFE;
        public const int SCARD_CLASS_SYSTEM = 0x7FFF;

        /// <summary>
        /// Each attribute id puts its class in the upper 16 bits and the item in the lower 16. For
        /// example, SCARD_ATTR_VENDOR_NAME is (1 &lt;&lt; 16) | 0x0100 = 0x00010100.
        /// </summary>
        public const int SCARD_ATTR_VENDOR_NAME = ((SCARD_CLASS_VENDOR_INFO << 16) | 0x0100);
        public const int SCARD_ATTR_VENDOR_IFD_TYPE = ((SCARD_CLASS_VENDOR_INFO << 16) | 0x0101);
        public const int SCARD_ATTR_VENDOR_IFD_VERSION = ((SCARD_CLASS_VENDOR_INFO << 16) | 0x0103);
        public const int SCARD_ATTR_VENDOR_IFD_SERIAL_NO = ((SCARD_CLASS_VENDOR_INFO << 16) | 0x0104);

        public const int SCARD_ATTR_CHANNEL_ID = ((SCARD_CLASS_COMMUNICATIONS << 16) | 0x0110);

        public const int SCARD_ATTR_PROTOCOL_TYPES = ((SCARD_CLASS_PROTOCOL << 16) | 0x0120);
        public const int SCARD_ATTR_DEFAULT_CLK = ((SCARD_CLASS_PROTOCOL << 16) | 0x0121);
        public const int SCARD_ATTR_MAX_CLK = ((SCARD_CLASS_PROTOCOL << 16) | 0x0122);
        public const int SCARD_ATTR_DEFAULT_DATA_RATE = ((SCARD_CLASS_PROTOCOL << 16) | 0x0123);
        public const int SCARD_ATTR_MAX_DATA_RATE = ((SCARD_CLASS_PROTOCOL << 16) | 0x0124);
        public const int SCARD_ATTR_MAX_IFSD = ((SCARD_CLASS_PROTOCOL << 16) | 0x0125);

        public const int SCARD_ATTR_POWER_MGMT_SUPPORT = ((SCARD_CLASS_POWER_MGMT << 16) | 0x0131);

        public const int SCARD_ATTR_USER_TO_CARD_AUTH_DEVICE = ((SCARD_CLASS_SECURITY << 16) | 0x0140);
        public const int SCARD_ATTR_USER_AUTH_INPUT_DEVICE = ((SCARD_CLASS_SECURITY << 16) | 0x0142);

        public const int SCARD_ATTR_CHARACTERISTICS = ((SCARD_CLASS_MECHANICAL << 16) | 0x0150);

        public const int SCARD_ATTR_CURRENT_PROTOCOL_TYPE = ((SCARD_CLASS_IFD_PROTOCOL << 16) | 0x0201);
        public const int SCARD_ATTR_CURRENT_CLK = ((SCARD_CLASS_IFD_PROTOCOL << 16) | 0x0202);
        public const int SCARD_ATTR_CURRENT_F = ((SCARD_CLASS_IFD_PROTOCOL << 16) | 0x0203);
        public const int SCARD_ATTR_CURRENT_D = ((SCARD_CLASS_IFD_PROTOCOL << 16) | 0x0204);
        public const int SCARD_ATTR_CURRENT_N = ((SCARD_CLASS_IFD_PROTOCOL << 16) | 0x0205);
        public const int SCARD_ATTR_CURRENT_W = ((SCARD_CLASS_IFD_PROTOCOL << 16) | 0x0206);
        public const int SCARD_ATTR_CURRENT_IFSC = ((SCARD_CLASS_IFD_PROTOCOL << 16) | 0x0207);
        public const int SCARD_ATTR_CURRENT_IFSD = ((SCARD_CLASS_IFD_PROTOCOL << 16) | 0x0208);
        public const int SCARD_ATTR_CURRENT_BWT = ((SCARD_CLASS_IFD_PROTOCOL << 16) | 0x0209);
        public const int SCARD_ATTR_CURRENT_CWT = ((SCARD_CLASS_IFD_PROTOCOL << 16) | 0x020A);
        public const int SCARD_ATTR_CURRENT_EBC_ENCODING = ((SCARD_CLASS_IFD_PROTOCOL << 16) | 0x020B);
        public const int SCARD_ATTR_EXTENDED_BWT = ((SCARD_CLASS_IFD_PROTOCOL << 16) | 0x020C);

        public const int SCARD_ATTR_ICC_PRESENCE = ((SCARD_CLASS_ICC_STATE << 16) | 0x0300);
        public const int SCARD_ATTR_ICC_INTERFACE_STATUS = ((SCARD_CLASS_ICC_STATE << 16) | 0x0301);
        public const int SCARD_ATTR_CURRENT_IO_STATE = ((SCARD_CLASS_ICC_STATE << 16) | 0x0302);
        public const int SCARD_ATTR_ATR_STRING = ((SCARD_CLASS_ICC_STATE << 16) | 0x0303);
        public const int SCARD_ATTR_ICC_TYPE_PER_ATR = ((SCARD_CLASS_ICC_STATE << 16) | 0x0304);

        /// <summary>
        /// 0x7FFF &lt;&lt; 16 = 0x7FFF0000, which is still below int.MaxValue, so these ids fit a
        /// const int without overflow.
        /// </summary>
        public const int SCARD_ATTR_DEVICE_UNIT = ((SCARD_CLASS_SYSTEM << 16) | 0x0001);
        public const int SCARD_ATTR_DEVICE_IN_USE = ((SCARD_CLASS_SYSTEM << 16) | 0x0002);
        public const int SCARD_ATTR_DEVICE_FRIENDLY_NAME_A = ((SCARD_CLASS_SYSTEM << 16) | 0x0003);
        public const int SCARD_ATTR_DEVICE_SYSTEM_NAME_A = ((SCARD_CLASS_SYSTEM << 16) | 0x0004);

        /// <summary>
        /// Capacities of the reader-name array and the ATR buffer, which the constructor allocates
        /// once.
        /// </summary>
        public const int SCARD_MAX_READERS = 16;
        public const int MAX_ATR_LEN = 32;

        /// <summary>
        /// Handles are kept as int, and 0 means none is held. The finalizer tests each one for
        /// non-zero before disconnecting or releasing it.
        /// </summary>
        private int mhRMContext;
        private int mhCard;
        /// <summary>
        /// Result of the last native call made by an instance method. EnumerateReaders does nothing
        /// while it holds a failure, and only Disconnect and GetStatus overwrite it.
        /// </summary>
        private int mSCRetVal;
        /// <summary>
        /// Holds up to SCARD_MAX_READERS names. Only the first mnReaders entries are filled, and
        /// the rest stay null.
        /// </summary>
        private string[] mszReaders;
        private int mnReaders;
        private uint mdwCurrentProtocol;
        /// <summary>
        /// Fixed 32-byte buffer that SCardStatus writes the ATR into. GetStatus then copies it out
        /// to the caller.
        /// </summary>
        private byte[] mabyATR;

        /// <summary>
        /// Because this is a class, passing it to SCardTransmit gives the native side a pointer to
        /// two consecutive uints: the protocol, then the PCI length. The constructor leaves
        /// cbPciLength at 0, so every caller sets it to 8, the size of those two uints.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal class SCARD_IO_REQUEST
        {
            internal uint dwProtocol;
            internal uint cbPciLength;

            public SCARD_IO_REQUEST()
            {
                this.dwProtocol = 0;
            }
        }


        /// <summary>
        /// Explicit offsets fix the native layout: a 4-byte version at offset 0, then five single
        /// bytes at offsets 4 to 8. GetVersion reads this struct back from an unmanaged buffer with
        /// PtrToStructure.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        public struct GET_VERSION
        {
            [FieldOffset(0)]
            public uint dwSMCLibVersion;

            [FieldOffset(4)]
            public byte byDriverMajorVer;

            [FieldOffset(5)]
            public byte byDriverMinorVer;

            [FieldOffset(6)]
            public byte byFwMajorVer;

            [FieldOffset(7)]
            public byte byFwMinorVer;

            [FieldOffset(8)]
            public byte byUpdateKey;
        }


        [DllImport("winscard.dll", EntryPoint = "SCardEstablishContext")]
        private static extern int SCardEstablishContext(
                    int nScope,
                    int pvReserved1,
                    int pvReserved2,
                    out IntPtr phContext);

        [DllImport("winscard.dll", EntryPoint = "SCardReleaseContext")]
        private static extern int SCardReleaseContext(
            int hContext);

        /// <summary>
        /// With a null reader buffer, the call only writes the needed length, in characters, into
        /// pcchReaders. Once filled, the buffer holds the names one after another, each ending in
        /// '\0', and one more '\0' closes the list.
        /// </summary>
        [DllImport("winscard.dll", EntryPoint = "SCardListReaders", CharSet = CharSet.Ansi)]
        private static extern int SCardListReaders(int hContext, byte[] mszGroups,
                                        byte[] mszReaders, ref uint pcchReaders);

        [DllImport("winscard.dll", EntryPoint = "SCardConnect", CharSet = CharSet.Ansi)]
        private static extern int SCardConnect(
          IntPtr hContext,
          string szReader,
          uint dwShareMode,
          uint dwPreferredProtocols,
          out IntPtr phCard,
          out uint pdwActiveProtocol);

        [DllImport("winscard.dll", EntryPoint = "SCardDisconnect")]
        private static extern int SCardDisconnect(int hCard, uint dwDisposition);

        /// <summary>
        /// This extern shares its name with the instance method ReadSmartCard(IntPtr). Overload
        /// resolution picks by argument type, so a call with an int argument binds here.
        /// </summary>
        [DllImport("winscard.dll", EntryPoint = "ReadSmartCard")]
        private static extern int ReadSmartCard(int hCard);

        [DllImport("winscard.dll", EntryPoint = "SCardStatus")]
        private static extern int SCardStatus(
          int hCard, out string szReaderName,
          out uint pcchReaderLen, out uint pdwState,
          out uint pdwProtocol, byte[] pbAtr,
          out uint pcbAtrLen);

        /// <summary>
        /// There are two SCardTransmit overloads, differing only in how the send PCI is passed.
        /// Every call in this class passes a SCARD_IO_REQUEST object, so all of them bind to the
        /// overload below.
        /// </summary>
        [DllImport("winscard.dll", EntryPoint = "SCardTransmit")]
        private static extern int SCardTransmit(
           IntPtr hCard, uint pioSendPci,
           byte[] pbSendBuffer, int cbSendLength,
           IntPtr pioRecvPci, byte[] pbRecvBuffer,
           ref long pcbRecvLength);

        [DllImport("winscard.dll", EntryPoint = "SCardTransmit")]
        private static extern int SCardTransmit(
           IntPtr hCard, SCARD_IO_REQUEST pioSendPci,
           byte[] pbSendBuffer, int cbSendLength,
           IntPtr pioRecvPci, byte[] pbRecvBuffer,
           ref long pcbRecvLength);

        [DllImport("winscard.dll", EntryPoint = "SCardGetAttrib")]
        private static extern int SCardGetAttrib(IntPtr hCard,
                         uint dwAttrId, out byte[] pbAttr, out uint pcbAttrLen);


        [DllImport("winscard.dll", EntryPoint = "SCardControl")]
        private static extern int SCardControl(int hCard, 
                         uint dwControlCode, 
                         IntPtr lpInBuffer,
                         uint nInBufferSize, 
                         IntPtr lpOutBuffer,
                         uint nOutBufferSize,
                         out uint dwBytesReturned);




        /// <summary>
        /// P/Invoke loads MCSCM.dll only when one of these entry points is first called. If the
        /// library is absent, DllNotFoundException is thrown at that call, not at startup.
        /// </summary>
        [DllImport("MCSCM.dll", EntryPoint = "MCardInitialize")]
        private static extern long
        MCardInitialize(
            IntPtr hSCardContext,
            string scReaderName,
            ref Int64 phMCardContext,
            ref long pdwDLLVersion);

        [DllImport("MCSCM.dll", EntryPoint = "MCardConnect")]
        private static extern long
         MCardConnect(
             Int64 hMCardContext,
             Int64 dwConnectMode,
             byte byCardType,
             out IntPtr phMCard);

        
        [DllImport("MCSCM.dll", EntryPoint = "MCardGetAttrib")]
        private static extern long MCardGetAttrib(
             IntPtr hMCardContext,
             Int64 dwAttrId,
             out string pbAttr,
             out Int64 pcbAttrLen);

        [DllImport("MCSCM.dll", EntryPoint = "MCardShutdown")]
        private static extern long MCardShutdown(
             Int64 hMCardContext);

        [DllImport("MCSCM.dll", EntryPoint = "McardDisconnect")]
        private static extern long McardDisconnect(
             Int64 hMCardContext);

        [DllImport("MCSCM.dll", EntryPoint = "MCardReadMemory")]
        public static extern int MCardReadMemory(
             IntPtr hMCard,
             Int64 bMemZone,
             Int64 dwOffset,
             byte[] pbReadBuffer,
             out long pbReadLen);

        [DllImport("MCSCM.dll", EntryPoint = "MCardWriteMemory")]
        public static extern int MCardWriteMemory(
             IntPtr hMCard,
             Int64 bMemZone,
             Int64 dwOffset,
             byte[] pbWriteBuffer,
             out long pcbWriteLen);


        IntPtr hcard = IntPtr.Zero;
        /// <summary>
        /// Initialize operation data
        /// </summary>
        public SCard()
        {
            // Zero equals SCARD_S_SUCCESS, which lets the first EnumerateReaders call go ahead.
            // Zero handles tell the finalizer there is nothing to close.
            mSCRetVal = 0;
            mhRMContext = 0;
            mhCard = 0;
            mnReaders = 0;
            mszReaders = new string[SCARD_MAX_READERS];
            mabyATR = new byte[MAX_ATR_LEN];
        }

        /// <summary>
        /// Free resources
        /// </summary>
        ~SCard()
        {
            // The card handle is disconnected before the context is released, because the handle
            // was obtained under that context. SCARD_LEAVE_CARD leaves the card as it is.
            if (mhCard != 0)
            {
                SCardDisconnect(mhCard, SCARD_LEAVE_CARD);
                mhCard = 0;
            }

            if (mhRMContext != 0)
            {
                SCardReleaseContext(mhRMContext);
                mhRMContext = 0;
            }
        }

        /// <summary>
        /// Detect all reader
        /// </summary>
        /// <returns>the current number of card reader</returns>
        public int EnumerateReaders()
        {

            uint pcchReaders = 0;
            if (mSCRetVal == SCARD_S_SUCCESS)
            {
                // Two-call pattern: this first call only reports the required length, and the
                // second call below fills a buffer of exactly that size.
                mSCRetVal = SCardListReaders(mhRMContext,
                                    null,
                                    null,
                                    ref pcchReaders);

                if (mSCRetVal == SCARD_S_SUCCESS)
                {
                    // The second call writes the names into this buffer and rewrites pcchReaders
                    // with the count actually used.
                    byte[] szReaders = new byte[pcchReaders];

                    mSCRetVal = SCardListReaders(mhRMContext,
                                      null,
                                      szReaders,
                                      ref pcchReaders);

                    if (mSCRetVal == SCARD_S_SUCCESS)
                    {
                        String mlistr = null;
                        int i = 0;
                        mnReaders = 0;
                        // The loop stops one byte short of the end, so the list's closing '\0' is
                        // not read as an empty name. Example: "AB\0C\0\0" has length 6, so i runs
                        // 0 to 4 and stores "AB" and "C", with mnReaders = 2.
                        while (i < (pcchReaders - 1))
                        {

                            if (szReaders[i] != '\0')
                            {
                                // Each byte is cast straight to a char, so bytes above 127 become
                                // Latin-1 code points rather than being decoded through the system
                                // ANSI code page.
                                mlistr += (char)szReaders[i];
                            }
                            else
                            {
                                // A name is stored at each '\0'. mnReaders was reset to 0 before
                                // the loop, so a repeated call overwrites the list from the start.
                                mszReaders[mnReaders] = mlistr;
                                mnReaders++;
                                mlistr = null;
                            }
                            i++;
                        }
                    }
                }
            }
            // If any check failed, this returns the count left by an earlier call, or 0 if no call
            // has filled the list.
            return mnReaders;
        }

        /// <summary>
        /// Get the specified card reader
        /// </summary>
        /// <param name="nID">Index</param>
        /// <returns>String</returns>
        public string GetReaderName(int nID)
        {
            // An index at or above mnReaders but below 16 returns null. An index of 16 or more
            // throws IndexOutOfRangeException.
            return mszReaders[nID];
        }

        /// <summary>
        /// Get error message
        /// </summary>
        /// <returns>the result of the last operation</returns>
        public int GetError()
        {
            return mSCRetVal;
        }

        public string GetErrorString()
        {
            // The code is printed in decimal as a signed int, so a winscard failure code with its
            // high bit set shows up as a negative number.
            return string.Format("Error {0}", mSCRetVal);
        }

        public int scardtestContact()
        {
            return 0;
        }

        public int scardtest()
        {
            return 0;
        }

        public static int SCardEstablish(out IntPtr r)
        {
            

            // Scope 0 is passed, not SCARD_SCOPE_SYSTEM (2). The new handle is only returned
            // through r; mhRMContext is not set, so the finalizer never releases this context and
            // the caller owns it.
            return SCard.SCardEstablishContext(0, 0, 0, out r);

        }

        public static int SCard_Connect(IntPtr r, out IntPtr hcard, out UInt32 mdwCurrentProtocol, string readername)
        {

           // The card handle and the negotiated protocol go only to the out parameters. The
           // parameter named mdwCurrentProtocol hides the field of the same name, so the field is
           // not set.
           return SCard.SCardConnect(r, readername, SCARD_SHARE_SHARED, SCARD_PROTOCOL_T0 | SCARD_PROTOCOL_T1, out hcard, out mdwCurrentProtocol);

        }

        /// <summary>
        /// Loads a key once, then handles each DataTable row. For non-Ultralight cards it
        /// authenticates the row's block, shows the reply, and writes 16 bytes to that block. It
        /// ends by reading block 6 and showing the result. Native result codes are only displayed,
        /// never checked: false is returned only when an exception is thrown, such as a missing
        /// column or non-numeric Sector text.
        /// </summary>
        public static bool WriteBinaryDataFargo(IntPtr hcard, DataTable dtSmartCardData, string cardtype)
        {
            try
            {
                // A single 255-byte reply buffer is shared by every transmit, so each reply
                // overwrites the one before it.
                byte[] outpandm = new byte[255];
                int result = 0;
                SCard.SCARD_IO_REQUEST m_pioSendPci = new SCard.SCARD_IO_REQUEST();
                SCard.SCARD_IO_REQUEST m_pioRecvPci = new SCard.SCARD_IO_REQUEST();

                // block stays 0 for the whole method. It fills the fourth byte of the key command
                // and the last byte of every authentication command.
                int block = 0;
                // A 5-byte header ending with Lc 6, then six key bytes: 11 bytes in all.
                byte[] password = new byte[] { 255, 130, 0x20, (byte)block, 6, 255,255,255,255,255,255 };

                m_pioSendPci.dwProtocol = SCARD_PROTOCOL_T0;
                m_pioSendPci.cbPciLength = 8;
                m_pioRecvPci.dwProtocol = SCARD_PROTOCOL_T0;
                m_pioRecvPci.cbPciLength = 8;
                // length is passed by ref: on entry it is the buffer capacity, and on return it is
                // the number of bytes received. That is why it is reset to outpandm.Length before
                // later transmits.
                System.Int64 length = outpandm.Length;

                result = SCardTransmit(
                            hcard,
                            m_pioSendPci,
                            password,
                            password.Length,
                            IntPtr.Zero,
                            outpandm,
                            ref length);
                // BitConverter.ToString gives hyphen-separated hex, for example bytes { 0x1A, 0x2B
                // } become "1A-2B".
                String mt = BitConverter.ToString(outpandm, 0, (int)length);

                foreach (DataRow dr in dtSmartCardData.Rows)
                {
                    int sectorno;
                    // The match is a case-sensitive substring test. Any cardtype containing
                    // "ULTRALIGHT" uses mapping type 1 and skips authentication.
                    if (!cardtype.Contains("ULTRALIGHT"))
                    {
                        // Worked example: Sector 2 and BlockNo 1 give 8 + 1 = 9. A Sector outside
                        // 0 to 15 maps to base 0, so the block becomes BlockNo alone.
                        sectorno = SCard.GetFargoSectorNO(0, int.Parse(dr["Sector"].ToString())) + int.Parse(dr["BlockNo"].ToString());
                        // Five data bytes follow the 5-byte header. The row's block number is the
                        // eighth byte and is cast to byte, so values above 255 wrap.
                        byte[] authCommand = new byte[] { 255, 134, 0, 0, 5, 0x01, 0x00, (byte)sectorno, 0x60,(byte) block};
                        m_pioSendPci.dwProtocol = SCARD_PROTOCOL_T0;
                        m_pioSendPci.cbPciLength = 8;
                        m_pioRecvPci.dwProtocol = SCARD_PROTOCOL_T0;
                        m_pioRecvPci.cbPciLength = 8;
                        System.Int64 length1 = outpandm.Length;

                        result = SCard.SCardTransmit(
                            hcard,
                            m_pioSendPci,
                            authCommand,
                            authCommand.Length,
                            IntPtr.Zero,
                            outpandm,
                            ref length1);

                        // This message box is modal, so every non-Ultralight row pauses until the
                        // user dismisses it.
                        MessageBox.Show("m_Track1: " + BitConverter.ToString(outpandm, 0, (int)length1));
                    }
                    else
                    {
                        // Worked example: Sector 2 and BlockNo 0 give 2 + 11 = 13.
                        sectorno = SCard.GetFargoSectorNO(1, int.Parse(dr["Sector"].ToString())) + int.Parse(dr["BlockNo"].ToString());
                    }


                    // 21 bytes: a 5-byte header, where byte 3 carries the block number and byte 4
                    // the data length 16, followed by 16 data bytes.
                    byte[] mfgCode4Datawriting = new byte[21];
                    mfgCode4Datawriting[0] = 255;
                    mfgCode4Datawriting[1] = 0xD6;
                    mfgCode4Datawriting[2] = 0x00;
                    mfgCode4Datawriting[3] = (byte)sectorno;
                    mfgCode4Datawriting[4] = 16;

                    int mLen;
                    // A value of up to 16 bytes is copied and padded. For a longer value, mLen 21
                    // makes the padding test (i > 25) never true, so only its first 16 ASCII
                    // bytes are written and the rest is dropped.
                    if (Encoding.UTF8.GetBytes(dr["FieldValue"].ToString()).Length <= 16)
                    {
                        // UTF-8 counts bytes while ASCII counts one byte per character, turning
                        // non-ASCII characters into '?'. For example, "é" is 2 UTF-8 bytes but 1
                        // ASCII byte.
                        mLen = Encoding.ASCII.GetBytes(dr["FieldValue"].ToString()).Length;
                    }
                    else
                    {
                        mLen = 21;
                    }

                    // Worked example for "ABC": mLen is 3, so i = 5, 6 and 7 copy 'A', 'B' and
                    // 'C', and i = 8 to 20 get 0xDD because i > 7. If a value passes 16 UTF-8
                    // bytes while having fewer than 16 characters, the index runs past the ASCII
                    // array, and the empty catch leaves those bytes at 0.
                    for (int i = 5; i < 21; i++)
                    {
                        try
                        {
                            mfgCode4Datawriting[i] = i > (mLen + 4) ? (byte)0xDD : Encoding.ASCII.GetBytes(dr["FieldValue"].ToString())[i - 5];
                        }
                        catch (Exception ex)
                        {
                        }
                    }


                    m_pioSendPci.dwProtocol = SCARD_PROTOCOL_T0;
                    m_pioSendPci.cbPciLength = 8;

                    // Reset to the buffer capacity, because the previous transmit replaced length
                    // with its reply size.
                    length = outpandm.Length;

                    result = SCardTransmit(
                        hcard,
                        m_pioSendPci,
                        mfgCode4Datawriting,
                        mfgCode4Datawriting.Length,
                        IntPtr.Zero,
                        outpandm,
                        ref length);


                    String mt1 = BitConverter.ToString(outpandm, 0, (int)length);
                }


                // The password variable is reused for a 5-byte command that reads 16 bytes from
                // block 6 once all rows are done.
                password = new byte[] { 255, 176, 0,  6, 16 };


                m_pioSendPci.dwProtocol = SCARD_PROTOCOL_T0;
                m_pioSendPci.cbPciLength = 8;
                length = outpandm.Length;

                result = SCardTransmit(
                    hcard,
                    m_pioSendPci,
                    password,
                    password.Length,
                    IntPtr.Zero,
                    outpandm,
                    ref length);

                MessageBox.Show("result: " + result);

                String m_Track2 = BitConverter.ToString(outpandm, 0, (int)length);
                MessageBox.Show("m_Track1: " + m_Track2);

                // Reached whatever the native result codes were. Rows written before any later
                // failure stay on the card.
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Type 0 maps sector n in 0 to 15 to n × 4, for example 3 → 12, and any other sector to 0.
        /// Type 1 maps n to n + 11, for example 0 → 11. Any other type returns 0.
        /// </summary>
        public static int GetFargoSectorNO(int type, int sectorno)
        {
            int Sector = 0;
            switch (type)
            {
                case 0:
                    switch (sectorno)
                    {
                        case 0:
                            Sector = 0;
                            break;
                        case 1:
                            Sector = 4;
                            break;
                        case 2:
                            Sector = 8;
                            break;
                        case 3:
                            Sector = 12;
                            break;
                        case 4:
                            Sector = 16;
                            break;
                        case 5:
                            Sector = 20;
                            break;
                        case 6:
                            Sector = 24;
                            break;
                        case 7:
                            Sector = 28;
                            break;
                        case 8:
                            Sector = 32;
                            break;
                        case 9:
                            Sector = 36;
                            break;
                        case 10:
                            Sector = 40;
                            break;
                        case 11:
                            Sector = 44;
                            break;
                        case 12:
                            Sector = 48;
                            break;
                        case 13:
                            Sector = 52;
                            break;
                        case 14:
                            Sector = 56;
                            break;
                        case 15:
                            Sector = 60;
                            break;
                    }
                    break;
                case 1:
                    Sector = sectorno + 11;
                    break;
            }
            return Sector;
        }

        /// <summary>
        /// Loads the key and, for cards other than Ultralight, authenticates block 6 once before
        /// the loop. Each row is then written to the block that Sector and BlockNo map to, sent
        /// in P2, and read back from the same block. It ends by reading block 6. As in
        /// WriteBinaryDataFargo, false means an exception was thrown, and rows written before it
        /// stay written.
        /// </summary>
        public static bool WriteBinaryData(IntPtr hcard, DataTable dtSmartCardData,string cardtype)
        {
            try
            {
                byte[] outpandm = new byte[255];
                int result = 0;
                SCard.SCARD_IO_REQUEST m_pioSendPci = new SCard.SCARD_IO_REQUEST();
                SCard.SCARD_IO_REQUEST m_pioRecvPci = new SCard.SCARD_IO_REQUEST();

                // Same layout as the key command in WriteBinaryDataFargo, except the fourth byte
                // here is fixed at 96 (0x60) instead of the block variable's 0.
                byte[] password = new byte[] { 255, 130, 0,  96, 6,255,255,255,255,255, 255 };

                m_pioSendPci.dwProtocol = SCARD_PROTOCOL_T0;
                m_pioSendPci.cbPciLength = 8;
                m_pioRecvPci.dwProtocol = SCARD_PROTOCOL_T0;
                m_pioRecvPci.cbPciLength = 8;
                System.Int64 length = outpandm.Length;

                result = SCardTransmit(
                            hcard,
                            m_pioSendPci,
                            password,
                            password.Length,
                            IntPtr.Zero,
                            outpandm,
                            ref length);

                string m_Track1 = BitConverter.ToString(outpandm, 0, (int)length);

                if (!cardtype.Contains("ULTRALIGHT"))
                {
                    byte[] authCommand = new byte[] { 255, 134, 0, 0, 5, 0x01, 0x00, 0x06, 0x60, 0x01 };
                    m_pioSendPci.dwProtocol = SCARD_PROTOCOL_T0;
                    m_pioSendPci.cbPciLength = 8;
                    m_pioRecvPci.dwProtocol = SCARD_PROTOCOL_T0;
                    m_pioRecvPci.cbPciLength = 8;
                    System.Int64 length1 = outpandm.Length;

                    result = SCard.SCardTransmit(
                        hcard,
                        m_pioSendPci,
                        authCommand,
                        authCommand.Length,
                        IntPtr.Zero,
                        outpandm,
                        ref length1);
                    m_Track1 = BitConverter.ToString(outpandm, 0, (int)length1);
                }





                foreach (DataRow dr in dtSmartCardData.Rows)
                {


                    byte[] mfgCode4Datawriting = new byte[21];
                    mfgCode4Datawriting[0] = 255;
                    mfgCode4Datawriting[1] = 0xD6;
                    // Sector and BlockNo map to one block number as in WriteBinaryDataFargo; P1
                    // stays 0 and the block number goes in P2. Non-numeric text throws
                    // FormatException, which ends the method with false.
                    int blockNumber = SCard.GetFargoSectorNO(cardtype.Contains("ULTRALIGHT") ? 1 : 0, int.Parse(dr["Sector"].ToString())) + int.Parse(dr["BlockNo"].ToString());
                    mfgCode4Datawriting[2] = 0x00;
                    mfgCode4Datawriting[3] = (byte)blockNumber;
                    mfgCode4Datawriting[4] = 16;

                    int mLen;
                    // Same padding rule as WriteBinaryDataFargo: values up to 16 bytes are padded
                    // with 0xDD, and longer values keep their first 16 ASCII bytes.
                    if (Encoding.UTF8.GetBytes(dr["FieldValue"].ToString()).Length <= 16)
                    {
                        mLen = Encoding.ASCII.GetBytes(dr["FieldValue"].ToString()).Length;
                    }
                    else
                    {
                        mLen = 21;
                    }

                    for (int i = 5; i < 21; i++)
                    {
                        try
                        {
                            mfgCode4Datawriting[i] = i > (mLen + 4) ? (byte)0xDD : Encoding.ASCII.GetBytes(dr["FieldValue"].ToString())[i - 5];
                        }
                        catch (Exception ex)
                        {
                        }
                    }


                    m_pioSendPci.dwProtocol = SCARD_PROTOCOL_T0;
                    m_pioSendPci.cbPciLength = 8;

                    // Reset to the buffer capacity before each transmit, since the previous call
                    // replaced length with its reply size.
                    length = outpandm.Length;

                    result = SCardTransmit(
                        hcard,
                        m_pioSendPci,
                        mfgCode4Datawriting,
                        mfgCode4Datawriting.Length,
                        IntPtr.Zero,
                        outpandm,
                        ref length);


                    String mt1 = BitConverter.ToString(outpandm, 0, (int)length);

                    // Reads back the 16 bytes just written at the same block. Each row shows two
                    // message boxes.
                    byte[] readBackCommand = new byte[] { 255, 176, 0x00, (byte)blockNumber, 16 };

                    m_pioSendPci.dwProtocol = SCARD_PROTOCOL_T0;
                    m_pioSendPci.cbPciLength = 8;
                    m_pioRecvPci.dwProtocol = SCARD_PROTOCOL_T0;
                    m_pioRecvPci.cbPciLength = 8;
                    length = outpandm.Length;

                    result = SCardTransmit(
                        hcard,
                        m_pioSendPci,
                        readBackCommand,
                        readBackCommand.Length,
                        IntPtr.Zero,
                        outpandm,
                        ref length);

                    MessageBox.Show("result: " + result);

                    String m_Track2 = BitConverter.ToString(outpandm, 0, (int)length);
                    MessageBox.Show("m_Track1: " + m_Track2);
                }


                // Final read of block 6, using the same command bytes as the end of
                // WriteBinaryDataFargo.
                password = new byte[] { 255, 176, 0,  6, 16 };

                                
                    m_pioSendPci.dwProtocol = SCARD_PROTOCOL_T0;
                    m_pioSendPci.cbPciLength = 8;
                    length = outpandm.Length;

                    result = SCardTransmit(
                        hcard,
                        m_pioSendPci,
                        password,
                        password.Length,
                        IntPtr.Zero,
                        outpandm,
                        ref length);

                    MessageBox.Show("result: " + result);

                    m_Track1 = BitConverter.ToString(outpandm, 0, (int)length);
                    MessageBox.Show("m_Track1: " + m_Track1);
 
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Sends four fixed commands in order: the key, authentication of block 6, a write of
        /// sixteen 0xDD (221) bytes to block 6, and a read of block 6. Each step shows its result
        /// and reply in two message boxes, eight in all. It always returns true, and without a try
        /// block any interop exception reaches the caller.
        /// </summary>
        public bool ReadSmartCard1(IntPtr hcard)
        {
            byte[] outpandm = new byte[255];

            SCard.SCARD_IO_REQUEST m_pioSendPci = new SCard.SCARD_IO_REQUEST();
            SCard.SCARD_IO_REQUEST m_pioRecvPci = new SCard.SCARD_IO_REQUEST();


            byte[] apdu = new byte[] { 255, 130, 0,  96, 6, 255, 255, 255, 255, 255, 255 };
            m_pioSendPci.dwProtocol = SCARD_PROTOCOL_T0;
            m_pioSendPci.cbPciLength = 8;
            m_pioRecvPci.dwProtocol = SCARD_PROTOCOL_T0;
            m_pioRecvPci.cbPciLength = 8;
            System.Int64 length = outpandm.Length;

            int result = SCardTransmit(
                        hcard,
                        m_pioSendPci,
                        apdu,
                        apdu.Length,
                        IntPtr.Zero,
                        outpandm,
                        ref length);

            MessageBox.Show("result: " + result);

            String m_Track1 = BitConverter.ToString(outpandm, 0, (int)length);
            MessageBox.Show("m_Track1: " + m_Track1);

            // These bytes match the authCommand in WriteBinaryData, so this step authenticates
            // block 6 before the write below.
            byte[] apdu2 = new byte[] { 255, 134, 0,  0, 5, 1, 0, 6, 96, 1 };
            m_pioSendPci.dwProtocol = SCARD_PROTOCOL_T0;
            m_pioSendPci.cbPciLength = 8;
            m_pioRecvPci.dwProtocol = SCARD_PROTOCOL_T0;
            m_pioRecvPci.cbPciLength = 8;
            System.Int64 length1 = outpandm.Length;

            int result1 = SCard.SCardTransmit(
                hcard,
                m_pioSendPci,
                apdu2,
                apdu2.Length,
                IntPtr.Zero,
                outpandm,
                ref length1);


            MessageBox.Show("result: " + result1);
            String m_Track = BitConverter.ToString(outpandm, 0, (int)length1);
            MessageBox.Show("m_Track1: " + m_Track);

            //write 6
            byte[] apdu1 = new byte[] { 255, 214, 0,  6, 16, 221, 221, 221, 221, 221, 221, 221, 221, 221, 221, 221, 221, 221, 221, 221, 221 };
            m_pioSendPci.dwProtocol = SCARD_PROTOCOL_T0;
            m_pioSendPci.cbPciLength = 8;
            m_pioRecvPci.dwProtocol = SCARD_PROTOCOL_T0;
            m_pioRecvPci.cbPciLength = 8;
            System.Int64 length2 = outpandm.Length;

            int result2 = SCard.SCardTransmit(
                hcard,
                m_pioSendPci,
                apdu1,
                apdu1.Length,
                IntPtr.Zero,
                outpandm,
                ref length2);
           MessageBox.Show("result: " + result2);

            String m_Track2 = BitConverter.ToString(outpandm, 0, (int)length2);
            MessageBox.Show("m_Track1: " + m_Track2);

           //read 6
            byte[] apdu4 = new byte[] { 255, 176, 0,  6, 16 };
            m_pioSendPci.dwProtocol = SCARD_PROTOCOL_T0;
            m_pioSendPci.cbPciLength = 8;
            m_pioRecvPci.dwProtocol = SCARD_PROTOCOL_T0;
            m_pioRecvPci.cbPciLength = 8;
            System.Int64 length4 = outpandm.Length;

            int result4 = SCard.SCardTransmit(
                hcard,
                m_pioSendPci,
                apdu4,
                apdu4.Length,
                IntPtr.Zero,
                outpandm,
                ref length4);
            MessageBox.Show("result: " + result4);

            String m_Track4 = BitConverter.ToString(outpandm, 0, (int)length4);
            MessageBox.Show("m_Track1: " + m_Track4);

            return true;
 
        }
        /// <summary>
        /// Sends one fixed 5-byte command with class byte 255 and shows the native result and the
        /// hex reply. It returns true whatever the card answers.
        /// </summary>
        public bool ReadSmartCard(IntPtr hcard)
        {


            byte[] command = new byte[5];
            byte[] outpandm = new byte[255];

            SCard.SCARD_IO_REQUEST m_pioSendPci = new SCard.SCARD_IO_REQUEST();
            SCard.SCARD_IO_REQUEST m_pioRecvPci = new SCard.SCARD_IO_REQUEST();

            command[0] = 255;
            command[1] = 0xCA;
            command[2] = 0x00;
            command[3] = 0x00;
            command[4] = 0x00;

                    m_pioSendPci.dwProtocol = SCARD_PROTOCOL_T0;
                    m_pioSendPci.cbPciLength = 8;
                    m_pioRecvPci.dwProtocol = SCARD_PROTOCOL_T0;
                    m_pioRecvPci.cbPciLength = 8;
                    System.Int64 length = outpandm.Length;

                    int result = SCardTransmit(
                                hcard,
                                m_pioSendPci,
                                command,
                                command.Length,
                                IntPtr.Zero,
                                outpandm,
                                ref length);

                    MessageBox.Show("result: " + result);

                    String m_Track1 = BitConverter.ToString(outpandm, 0, (int)length);
                    MessageBox.Show("m_Track1: " + m_Track1);
   
                return true;

        }

        public int Connect(string szReaderName)
        {
            return (0);
        }

        /// <summary>
        /// Disconnect the specified smart card
        /// </summary>
        /// <returns>Refer to local function return value description</returns>
        public int Disconnect()
        {
            // Uses the stored mhCard handle and keeps the result in mSCRetVal, where GetError can
            // read it.
            mSCRetVal = SCardDisconnect(mhCard, SCARD_LEAVE_CARD);

            return mSCRetVal;
        }

        /// <summary>
        /// Get the status of the specified smart card
        /// Get card reader status, ATR and protocol
        /// </summary>
        /// <param name="abyATR">ART value</param>
        /// <param name="dwATRLen">ATR length</param>
        /// <param name="dwCurrentProtocol">Current protocol</param>
        /// <returns>Refer to local function return value description</returns>
        public int GetStatus(byte[] abyATR,
                            out uint dwATRLen,
                            out uint dwCurrentProtocol)
        {
            String mszReaderName;
            uint chReaderLen = 0;
            uint dwState;

            // SCardStatus writes the ATR into the fixed mabyATR buffer rather than the caller's
            // array, and reports its real length in dwATRLen.
            mSCRetVal = SCardStatus(
                mhCard,
                out mszReaderName,
                out chReaderLen,
                out dwState,
                out dwCurrentProtocol,
                mabyATR,
                out dwATRLen);

            // All 32 buffer bytes are copied, so abyATR must hold at least MAX_ATR_LEN bytes or
            // CopyTo throws ArgumentException. Only the first dwATRLen bytes are meaningful.
            mabyATR.CopyTo(abyATR, 0);

            return mSCRetVal;
        }

        public int TransmitWrite(byte[] abyAPDU, uint dwCmdSize,
                            byte[] abyResponse, ref ushort wResponseSize)
        {
            // Makes no native call and always returns 1. It only computes a length and writes it
            // back into wResponseSize.
            int retVal = 1;

            SCARD_IO_REQUEST mRecvPci = new SCARD_IO_REQUEST();
            SCARD_IO_REQUEST mSendPci = new SCARD_IO_REQUEST();

            // Marshal.SizeOf of two sequential uints is 8.
            mRecvPci.cbPciLength = (uint)Marshal.SizeOf(mRecvPci);

            mSendPci.dwProtocol = SCARD_PROTOCOL_T0;
            mRecvPci.dwProtocol = SCARD_PROTOCOL_T0;

            mSendPci.cbPciLength = mRecvPci.cbPciLength + wResponseSize;
            // Worked example: a wResponseSize of 10 becomes 8 + 10 = 18. The ushort cast wraps
            // large values, so 65530 gives 65538, which becomes 2.
            wResponseSize = (ushort)mSendPci.cbPciLength;

            return (retVal);
        }

        public int Transmit(byte[] abyAPDU, uint dwCmdSize,
                            byte[] abyResponse, ref ushort wResponseSize)
        {
            // Makes no native call and always returns 1. wResponseSize is copied into cbPciLength
            // and straight back, so it returns unchanged.
            int retVal = 1;

            SCARD_IO_REQUEST mRecvPci = new SCARD_IO_REQUEST();
            SCARD_IO_REQUEST mSendPci = new SCARD_IO_REQUEST();

            mRecvPci.cbPciLength = (uint)Marshal.SizeOf(mRecvPci);

            mSendPci.dwProtocol = SCARD_PROTOCOL_T0;
            mRecvPci.dwProtocol = SCARD_PROTOCOL_T0;

            mSendPci.cbPciLength = wResponseSize;
            
            wResponseSize = (ushort)mSendPci.cbPciLength;

            return (retVal);
        }

        public string GetAttibuteString(uint dwAttribID)
        {
            byte[] pbyAttr = new byte[260];
            // The whole 260-byte buffer is decoded, so the string is always 260 characters long,
            // with any unused bytes showing as '\0' characters.
            ASCIIEncoding ASCI = new ASCIIEncoding();
            int retVal = 0;

            if (retVal != SCARD_S_SUCCESS)
            {
                // Both numbers are formatted in hexadecimal.
                return (string.Format("Error {0:X} in SCardGetAttrib for {1:X}", retVal, dwAttribID));
            }

            return (ASCI.GetString(pbyAttr));
        }

        public uint GetAttibuteValue(uint dwAttribID)
        {
            byte[] pbyAttr = new byte[4];

            // BitConverter reads the four bytes in the machine's byte order.
            return (BitConverter.ToUInt32(pbyAttr, 0));
        }

        public int GetVersion(ref GET_VERSION verinfo)
        {
            // The output buffer is sized from the managed layout of GET_VERSION, so the native
            // reply must fit that size.
            int dwStructsize = Marshal.SizeOf(verinfo);
            uint outBufferSize;
            outBufferSize = (uint)dwStructsize;
            uint outputlen = (uint)dwStructsize; ;
            IntPtr outputBuf = Marshal.AllocHGlobal((int)outBufferSize);
            // No input buffer is sent, only the control code, on the card handle stored in mhCard.
            int retVal = SCardControl(mhCard, IOCTL_SCM_GET_VERSION, IntPtr.Zero, 0, outputBuf, outBufferSize, out outputlen);
            if (retVal == SCARD_S_SUCCESS)
            {
                // verinfo is overwritten only on success. On any failure the caller's struct keeps
                // its previous contents.
                verinfo = (GET_VERSION)Marshal.PtrToStructure(outputBuf, typeof(GET_VERSION));
            }
            // Freed on both the success and failure paths, after the struct has been copied out.
            Marshal.FreeHGlobal(outputBuf);
            return (retVal);
        }
    }
}
