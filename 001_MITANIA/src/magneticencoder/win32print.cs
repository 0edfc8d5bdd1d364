/*
 * Gathers Win32 constants, struct layouts and P/Invoke declarations for kernel32, User32, gdi32
 * and winspool.drv in one class, so other code can open printers, create device contexts, draw
 * shapes, paths and text, and query fonts and device capabilities through direct native calls. No
 * member holds state or runs managed logic. Every extern method but Sleep passes its arguments to
 * the named export and returns the native result as a long. The constants supply the flag and
 * index values those calls take, such as access masks for OpenPrinter, map modes for SetMapMode
 * and indices for GetDeviceCaps. Callers control the order of the native calls and must release
 * each handle they obtain.
 */
using System;
using System.Runtime.InteropServices;

namespace magneticencoder
{
    /// <summary>
    /// The class has no instance members, so its constants, nested structs and static extern
    /// methods are reached through the type name, as in win32print.CreateDC(...).
    /// </summary>
    class win32print
    {
        /// <summary>
        /// These fields have no access modifier, so they are private to the struct, and code
        /// outside it sees only a default instance's zero values. The same holds for every struct
        /// here except the three MAGSTRIPE_TRACK_INFO types. C# structs default to sequential
        /// layout, so fields keep declaration order.
        /// </summary>
        public struct CARDIDTYPE
        {
            long JobId;
            long cardnum;
            long hPrinter;
        }
        public struct CARD_INFO_1
        {
            long bActive;
            long bSuccess;
        }

        /// <summary>
        /// Combining FORMAT_MESSAGE_FROM_SYSTEM and FORMAT_MESSAGE_IGNORE_INSERTS (0x1000 | 0x200 =
        /// 0x1200) makes FormatMessage take the text from the system message table and leave
        /// %1-style placeholders unexpanded, so no argument array is needed.
        /// </summary>
        public const int FORMAT_MESSAGE_FROM_SYSTEM = 0x1000;
        public const int FORMAT_MESSAGE_IGNORE_INSERTS = 0x200;
        /// <summary>
        /// This is bit 29, which Win32 reserves for application-defined codes, so a code such as
        /// 0x20000001 cannot collide with a system error.
        /// </summary>
        public const int APPLICATION_ERROR_MASK = 0x20000000;
        /// <summary>
        /// The severity values occupy the top two bits of a 32-bit status code. To test one, mask
        /// with 0xC0000000: for example, 0xC0000005 &amp; 0xC0000000 = 0xC0000000, which is
        /// ERROR_SEVERITY_ERROR.
        /// </summary>
        public const int ERROR_SEVERITY_SUCCESS = 0x0;
        public const int ERROR_SEVERITY_INFORMATIONAL = 0x40000000;
        /// <summary>
        /// This constant is a uint because 0x80000000 is 2147483648, one more than int.MaxValue, so
        /// it cannot be a const int. The same applies to 0xC0000000 on the next line.
        /// </summary>
        public const uint ERROR_SEVERITY_WARNING = 0x80000000;
        public const uint ERROR_SEVERITY_ERROR = 0xC0000000;
        /// <summary>
        /// The length excludes the terminating null, so a computer-name buffer needs 15 + 1 = 16
        /// characters.
        /// </summary>
        public const int MAX_COMPUTERNAME_LENGTH = 15;
        /// <summary>
        /// This is the path limit in characters, including the terminating null, and the usual size
        /// for buffers given to the directory and path functions below.
        /// </summary>
        public const int MAX_PATH = 260;
        /// <summary>
        /// SM_ values are indices for system-metrics queries, and each selects one measurement. For
        /// example, SM_CXSCREEN (0) and SM_CYSCREEN (1) give the primary screen's width and height
        /// in pixels.
        /// </summary>
        public const int SM_CMOUSEBUTTONS = 43;
        public const int SM_MOUSEWHEELPRESENT = 75;
        public const int SM_SWAPBUTTON = 23;
        public const int SM_CXBORDER = 5;
        public const int SM_CYBORDER = 6;
        public const int SM_CXSCREEN = 0;
        public const int SM_CYSCREEN = 1;
        public const int SM_CXFULLSCREEN = 16;
        public const int SM_CYFULLSCREEN = 17;
        public const int SM_CXHTHUMB = 10;
        public const int SM_CXICONSPACING = 38;
        public const int SM_CYICONSPACING = 39;
        public const int SM_CYCAPTION = 4;
        /// <summary>
        /// These are actions for SystemParametersInfo. SPI_GETICONMETRICS fills an ICONMETRICS
        /// whose cbSize must first hold the structure's byte size, and SPI_SETICONMETRICS writes
        /// one back.
        /// </summary>
        public const int SPI_GETICONMETRICS = 45;
        public const int SPI_SETICONMETRICS = 46;
        /// <summary>
        /// Face-name buffer sizes are in characters and include the terminator: 32 for LOGFONT face
        /// names and 64 for full names in enumerated fonts.
        /// </summary>
        public const int LF_FACESIZE = 32;
        public const int LF_FULLFACESIZE = 64;
        public const int COLOR_ACTIVECAPTION = 2;
        /// <summary>
        /// These are weights for CreateFont's fnWeight, running from 100 to 900 in steps of 100.
        /// Some names share a value: FW_HEAVY and FW_BLACK are both 900, and FW_SEMIBOLD and
        /// FW_DEMIBOLD are both 600. FW_DONTCARE (0) lets the font mapper choose.
        /// </summary>
        public const int FW_BLACK = 900;
        public const int FW_BOLD = 700;
        public const int FW_DEMIBOLD = 600;
        public const int FW_DONTCARE = 0;
        public const int FW_EXTRABOLD = 800;
        public const int FW_EXTRALIGHT = 200;
        public const int FW_HEAVY = 900;
        public const int FW_LIGHT = 300;
        public const int FW_MEDIUM = 500;
        public const int FW_NORMAL = 400;
        public const int FW_SEMIBOLD = 600;
        public const int FW_THIN = 100;
        /// <summary>
        /// DEFAULT_CHARSET (1) picks the character set from the current system locale, while
        /// ANSI_CHARSET (0) requests it explicitly.
        /// </summary>
        public const int ANSI_CHARSET = 0;
        public const int OUT_CHARACTER_PRECIS = 2;
        public const int OUT_DEFAULT_PRECIS = 0;
        public const int CLIP_DEFAULT_PRECIS = 0;
        public const int DEFAULT_CHARSET = 1;
        public const int DEFAULT_QUALITY = 0;
        public const int DEFAULT_PITCH = 0;
        /// <summary>
        /// These are object types for GetCurrentObject, which returns the pen, brush, font or
        /// bitmap currently selected into a device context.
        /// </summary>
        public const int OBJ_BITMAP = 7;
        public const int OBJ_BRUSH = 2;
        public const int OBJ_FONT = 6;
        public const int OBJ_PEN = 1;
        /// <summary>
        /// These are the character counts of the fixed device-name and form-name arrays inside the
        /// native DEVMODE, terminator included.
        /// </summary>
        public const int CCHDEVICENAME = 32;
        public const int CCHFORMNAME = 32;
        /// <summary>
        /// This EnumPrinters flag limits enumeration to printers installed on the local machine.
        /// </summary>
        public const int PRINTER_ENUM_LOCAL = 2;
        /// <summary>
        /// These are fMode bits for DocumentProperties. DM_IN_PROMPT (4) shows the driver's
        /// settings dialog and DM_OUT_BUFFER (2) writes the resulting DEVMODE out, so 4 | 2 = 6
        /// does both. An fMode of 0 returns the buffer size to allocate.
        /// </summary>
        public const int DM_PROMPT = 4;
        public const int DM_IN_PROMPT = DM_PROMPT;
        public const int DM_OUT_BUFFER = 2;
        /// <summary>
        /// DM_COPY has the same value as DM_OUT_BUFFER, so either name produces the same flag.
        /// </summary>
        public const int DM_COPY = 2;
        /// <summary>
        /// These are indices for GetStockObject. Stock objects belong to the system and are not
        /// passed to DeleteObject. Selecting NULL_BRUSH (5) makes Rectangle and Ellipse draw
        /// outlines only.
        /// </summary>
        public const int NULL_BRUSH = 5;
        public const int BLACK_BRUSH = 4;
        public const int LTGRAY_BRUSH = 1;
        public const int WHITE_BRUSH = 0;
        public const int BLACK_PEN = 7;
        /// <summary>
        /// These are pen styles for CreatePen and ExtCreatePen. PS_NULL draws nothing, and
        /// PS_INSIDEFRAME keeps a wide pen's stroke inside a closed shape's bounding rectangle.
        /// </summary>
        public const int PS_SOLID = 0;
        public const int PS_DASH = 1;
        public const int PS_DOT = 2;
        public const int PS_DASHDOT = 3;
        public const int PS_DASHDOTDOT = 4;
        public const int PS_NULL = 5;
        public const int PS_INSIDEFRAME = 6;
        /// <summary>
        /// PS_COSMETIC and PS_ENDCAP_ROUND are both 0, so OR-ing either into a style changes
        /// nothing; they name the default choices.
        /// </summary>
        public const int PS_COSMETIC = 0x0;
        public const int PS_ENDCAP_FLAT = 0x200;
        /// <summary>
        /// This mask isolates the end-cap bits: style &amp; 0xF00 yields 0x200 for a flat cap and
        /// 0x0 for a round one.
        /// </summary>
        public const int PS_ENDCAP_MASK = 0xF00;
        public const int PS_ENDCAP_ROUND = 0x0;
        /// <summary>
        /// This is the BitBlt raster operation that copies source pixels over the destination and
        /// ignores what the destination held before.
        /// </summary>
        public const int SRCCOPY = 0xCC0020;
        public const int STANDARD_RIGHTS_REQUIRED = 0xF0000;
        public const int PRINTER_ACCESS_ADMINISTER = 4;
        public const int PRINTER_ACCESS_USE = 8;
        /// <summary>
        /// PRINTER_ALL_ACCESS is 0xF0000 | 0x4 | 0x8 = 0xF000C, the mask requested through
        /// PRINTER_DEFAULTS when opening a printer for administration. PRINTER_ACCESS_USE alone is
        /// enough for printing.
        /// </summary>
        public const int PRINTER_ALL_ACCESS = STANDARD_RIGHTS_REQUIRED | PRINTER_ACCESS_ADMINISTER | PRINTER_ACCESS_USE;
        /// <summary>
        /// These are GetDeviceCaps indices. LOGPIXELSX/Y give dots per inch, HORZRES/VERTRES give
        /// the printable area in pixels, and HORZSIZE/VERTSIZE give it in millimeters. For example,
        /// HORZRES 1200 at 600 dpi means 2 printable inches.
        /// </summary>
        public const int LOGPIXELSX = 88;
        public const int LOGPIXELSY = 90;
        public const int HORZRES = 8;
        public const int HORZSIZE = 4;
        public const int VERTRES = 10;
        public const int VERTSIZE = 6;
        /// <summary>
        /// SetWorldTransform succeeds only on a context switched to GM_ADVANCED (2); GM_COMPATIBLE
        /// (1) is the default.
        /// </summary>
        public const int GM_ADVANCED = 2;
        public const int GM_COMPATIBLE = 1;
        /// <summary>
        /// This is the SetROP2 mix in which each drawn pixel simply becomes the pen color.
        /// </summary>
        public const int R2_COPYPEN = 13;
        /// <summary>
        /// In these mapping modes, MM_TEXT maps one unit to one device pixel. MM_LOMETRIC uses 0.1
        /// mm, MM_HIMETRIC 0.01 mm, MM_LOENGLISH 0.01 inch, MM_HIENGLISH 0.001 inch and MM_TWIPS
        /// 1/1440 inch, each with y growing upward. So a 100-unit line in MM_LOMETRIC is 10 mm long
        /// on any device.
        /// </summary>
        public const int MM_ANISOTROPIC = 8;
        public const int MM_HIENGLISH = 5;
        public const int MM_HIMETRIC = 3;
        /// <summary>
        /// The isotropic and anisotropic modes scale by device = (logical - windowOrg) *
        /// viewportExt / windowExt + viewportOrg. With window extent 1000 and viewport extent 500,
        /// logical x 200 becomes device x 100. Isotropic mode forces both axes to the same ratio.
        /// </summary>
        public const int MM_ISOTROPIC = 7;
        public const int MM_LOENGLISH = 4;
        public const int MM_LOMETRIC = 2;
        public const int MM_TEXT = 1;
        public const int MM_TWIPS = 6;
        /// <summary>
        /// These are ModifyWorldTransform modes. MWT_IDENTITY resets the transform,
        /// MWT_LEFTMULTIPLY applies the given XFORM before the current one, and MWT_RIGHTMULTIPLY
        /// applies it after.
        /// </summary>
        public const int MWT_IDENTITY = 1;
        public const int MWT_LEFTMULTIPLY = 2;
        public const int MWT_RIGHTMULTIPLY = 3;


        /// <summary>
        /// OpenPrinter reads this struct to choose the data type, DEVMODE and access mask for the
        /// handle it returns.
        /// </summary>
        public struct PRINTER_DEFAULTS
        {
            long pDatatype;
            long pDevMode;
            long DesiredAccess;
        }

        
        /// <summary>
        /// This mirrors the level-2 printer description filled by printer enumeration. Its name and
        /// path members are pointers in the native layout, so they are declared as numbers.
        /// </summary>
        public struct PRINTER_INFO_2
        {
            long pServerName;
            long pPrinterName;
            long pShareName;
            long pPortName;
            long pDriverName;
            long pComment;
            long pLocation;
            long pDevMode;
            long pSepFile;
            long pPrintProcessor;
            long pDatatype;
            long pParameters;
            long pSecurityDescriptor;
            long Attributes;
            long Priority;
            long DefaultPriority;
            long StartTime;
            long UntilTime;
            long Status;
            long cJobs;
            long AveragePPM;
        }
        public struct RECT
        {
            long Left;
            long Top;
            long Right;
            long Bottom;
        }

        public struct POINTAPI
        {
            long x;
            long Y;
        }

        /// <summary>
        /// Fields follow the native DEVMODE order; DocumentProperties and
        /// AdvancedDocumentProperties exchange that structure through their pDevModeOutput and
        /// pDevModeInput addresses.
        /// </summary>
        public struct DEVMODE
        {
            byte dmDeviceName;
            int dmSpecVersion;
            int dmDriverVersion;
            int dmSize;
            int dmDriverExtra;
            long dmFields;
            int dmOrientation;
            int dmPaperSize;
            int dmPaperLength;
            int dmPaperWidth;
            int dmScale;
            int dmCopies;
            int dmDefaultSource;
            int dmPrintQuality;
            int dmColor;
            int dmDuplex;
            int dmYResolution;
            int dmTTOption;
            int dmCollate;
            string dmFormName;
            int dmUnusedPadding;
            long dmBitsPerPel;
            long dmPelsWidth;
            long dmPelsHeight;
            long dmDisplayFlags;
            long dmDisplayFrequency;
        }

        /// <summary>
        /// StartDoc reads this job description. lpszDocName is the name the spooler shows,
        /// lpszOutput can send the output to a file, and cbSize must hold the structure's byte
        /// size.
        /// </summary>
        public struct DOCINFO
        {
            long cbSize;
            string lpszDocName;
            string lpszOutput;
            string lpszDataType;
        }

        public struct OSVERSIONINFO
        {
            long dwOSVersionInfoSize;
            long dwMajorVersion;
            long dwMinorVersion;
            long dwBuildNumber;
            long dwPlatformId;
            long szCSDVersion;
        }

        public struct ICONMETRICS
        {
            long cbSize;
            long iHorzSpacing;
            long iVertSpacing;
            long iTitleWrap;
            long lfHeight;
            long lfWidth;
            long lfEscapement;
            long lfOrientation;
            long lfWeight;
            long lfItalic;
            long lfUnderline;
            long lfStrikeOut;
            long lfCharSet;
            long lfOutPrecision;
            long lfClipPrecision;
            long lfQuality;
            long lfPitchAndFamily;
            long lfFaceName;
        }

        public struct LOGBRUSH
        {
            long lbStyle;
            long lbColor;
            long lbHatch;
        }

        /// <summary>
        /// The native pen width is a POINT whose x member carries the width and whose y member is
        /// unused, which is why lopnWidth is a POINTAPI.
        /// </summary>
        public struct LOGPEN
        {
            long lopnStyle;
            POINTAPI lopnWidth;
            long lopnColor;
        }

        /// <summary>
        /// The font mapper picks the installed font closest to these values. A negative lfHeight
        /// requests that character height, and a positive one requests that cell height.
        /// </summary>
        public struct LOGFONT
        {
            long lfHeight;
            long lfWidth;
            long lfEscapement;
            long lfOrientation;
            long lfWeight;
            byte lfItalic;
            byte lfUnderline;
            byte lfStrikeOut;
            byte lfCharSet;
            byte lfOutPrecision;
            byte lfClipPrecision;
            byte lfQuality;
            byte lfPitchAndFamily;
            byte lfFaceName;
        }

        /// <summary>
        /// The class keeps this struct private. Each enumerated font arrives as a LOGFONT followed
        /// by its full name, style and script.
        /// </summary>
        private struct ENUMLOGFONTEX
        {
            LOGFONT elfLogFont;
            byte elfFullName;
            byte elfStyle;
            byte elfScript;
        }

        public struct DRIVER_INFO_2
        {
            long cVersion;
            long pName;
            long pEnvironment;
            long pDriverPath;
            long pDataFile;
            long pConfigFile;
        }

        /// <summary>
        /// GetTextMetrics fills this struct. tmHeight equals tmAscent plus tmDescent, so ascent 13
        /// and descent 3 give height 16, and line spacing is tmHeight + tmExternalLeading.
        /// </summary>
        public struct TEXTMETRIC
        {
            long tmHeight;
            long tmAscent;
            long tmDescent;
            long tmInternalLeading;
            long tmExternalLeading;
            long tmAveCharWidth;
            long tmMaxCharWidth;
            long tmWeight;
            long tmOverhang;
            long tmDigitizedAspectX;
            long tmDigitizedAspectY;
            byte tmFirstChar;
            byte tmLastChar;
            byte tmDefaultChar;
            byte tmBreakChar;
            byte tmItalic;
            byte tmUnderlined;
            byte tmStruckOut;
            byte tmPitchAndFamily;
            byte tmCharSet;
        }

        /// <summary>
        /// The three MAGSTRIPE_TRACK_INFO structs have public fields that other code can set
        /// directly. _1 holds two longs, _2 holds eleven fields of int and string, and _3 holds the
        /// same eleven names, all as long.
        /// </summary>
        public struct MAGSTRIPE_TRACK_INFO_1
        {
          public long dwTrackBPI;
          public long dwTrackBPC;
        }

        public struct MAGSTRIPE_TRACK_INFO_2
        {
          public int dwTrackBPI;
          public int dwTrackBPC;
          public int dwTrackSSA;
          public int dwTrackMaxChars;
          public int dwTrackLRC;
          public int dwTrackCharParity;
          public string dwTrackStartSentinel;
          public string dwTrackEndSentinel;
          public int dwTrackHighChar;
          public int dwTrackLowChar;
          public int dwTrackCharSetMask;
        }

        public struct MAGSTRIPE_TRACK_INFO_3
        {
          public long dwTrackBPI;
          public long dwTrackBPC;
          public long dwTrackSSA;
          public long dwTrackMaxChars;
          public long dwTrackLRC;
          public long dwTrackCharParity;
          public long dwTrackStartSentinel;
          public long dwTrackEndSentinel;
          public long dwTrackHighChar;
          public long dwTrackLowChar;
          public long dwTrackCharSetMask;
        }

        /// <summary>
        /// A point (x, y) maps to (x*eM11 + y*eM21 + eDx, x*eM12 + y*eM22 + eDy). With eM11 = eM22
        /// = 2, eDx = 5 and the rest 0, (10, 3) becomes (25, 6).
        /// </summary>
        public struct XFORM
        {
          private float eM11;
          private float eM12;
          private float eM21;
          private float eM22;
          private float eDx;
          private float eDy;
        }

        public struct size
        {
          long cx;
          long cy;
        }


        /// <summary>
        /// SetLastError = true, here and on every import below, makes the runtime save the native
        /// error code after the call. Marshal.GetLastWin32Error then returns it, so read it before
        /// the next interop call overwrites it.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "GetModuleHandleA",
            SetLastError = true, CharSet = CharSet.Auto)]
        public static extern long GetModuleHandle(string lpModuleName);

        [System.Runtime.InteropServices.DllImport("User32.dll", EntryPoint = "LoadStringA",
            SetLastError = true, CharSet = CharSet.Auto)]
        public static extern long LoadString(long hinst, long wID, object buf, long size);

        [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "FormatMessageA",
            SetLastError = true, CharSet = CharSet.Auto)]
        public static extern long FormatMessage(long dwFlags, long dwLanguageId, long nSize, long Arguments);

        [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "GetComputerName",
            SetLastError = true, CharSet = CharSet.Auto)]
        public static extern long GetComputerName(string lpBuffer, long nSize);

        [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "GetSystemDirectory",
            SetLastError = true, CharSet = CharSet.Auto)]
        public static extern long GetSystemDirectory(string lpBuffer, long nSize);

        [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "GetWindowsDirectory",
            SetLastError = true, CharSet = CharSet.Auto)]
        public static extern long GetWindowsDirectory(string lpBuffer, long nSize);

        [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "GetTempPathA",
            SetLastError = true, CharSet = CharSet.Auto)]
        public static extern long GetTempPath(long nBufferLength, string lpBuffer);

        [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "GetVersionExA",
            SetLastError = true, CharSet = CharSet.Auto)]
        public static extern long GetVersionEx(OSVERSIONINFO lpVersionInformation);

        [System.Runtime.InteropServices.DllImport("User32.dll", EntryPoint = "GetVersionEx",
            SetLastError = true, CharSet = CharSet.Auto)]
        public static extern long GetVersionEx(long nIndex);

        [System.Runtime.InteropServices.DllImport("User32.dll", EntryPoint = "SystemParametersInfoA",
            SetLastError = true, CharSet = CharSet.Auto)]
        public static extern long SystemParametersInfo(long uiAction, long uiParam, Object pvParam, long fWinIni);

        [System.Runtime.InteropServices.DllImport("User32.dll", EntryPoint = "GetSysColor",
            SetLastError = true, CharSet = CharSet.Auto)]
        public static extern long GetSysColor(long nIndex);

        [System.Runtime.InteropServices.DllImport("User32.dll", EntryPoint = "SetSysColors",
            SetLastError = true, CharSet = CharSet.Auto)]
        public static extern long SetSysColors(long nChanges, long lpSysColor, long lpColorValues);

        /// <summary>
        /// A printer job on this context runs StartDoc, then StartPage, drawing and EndPage for
        /// each page, then EndDocAPI, and finally DeleteDC. CharSet.Ansi sends single-byte strings
        /// to match the A export.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "CreateDCA",
            SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern long CreateDC(string lpDriverName, string lpDeviceName, string lpOutput, long lpInitData);

        /// <summary>
        /// As with EnumPrinters, the buffer and the two counts are plain numbers, so the caller
        /// supplies addresses of memory it owns. When the buffer is too small, the native call
        /// reports the required bytes through pcbNeeded.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("winspool.drv", EntryPoint = "EnumPrinterDriversA",
            SetLastError = true, CharSet = CharSet.Auto)]
        public static extern long EnumPrinterDrivers(string pName, string pEnvironment, long level, long pDriverInfo, long cdBuf, long pcbNeeded, long pcReturned);

        /// <summary>
        /// PRINTER_ENUM_LOCAL as flags lists local printers, and level picks the layout written to
        /// the buffer, such as PRINTER_INFO_2 for level 2.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("winspool.drv", EntryPoint = "EnumPrintersA",
            SetLastError = true, CharSet = CharSet.Auto)]
        public static extern long EnumPrinters(long flags, string name, long level, long pPrinterEnum, long cdBuf, long pcbNeeded, long pcReturned);

        /// <summary>
        /// DeleteDC releases contexts from CreateDC, CreateIC or CreateCompatibleDC; a context from
        /// GetDC goes back through ReleaseDC instead.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "DeleteDC",
            SetLastError = true, CharSet = CharSet.Auto)]
        public static extern long DeleteDC(long hdc);

        /// <summary>
        /// A positive return is the spooler job identifier; drawing waits until StartPage follows.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "StartDocA",
            SetLastError = true, CharSet = CharSet.Auto)]
        public static extern long StartDoc(long hdc, DOCINFO lpdi);

        /// <summary>
        /// Each StartPage needs a matching EndPage before the next page begins or the job ends.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "StartPage",
            SetLastError = true, CharSet = CharSet.Auto)]
        public static extern long StartPage(long hdc);

        /// <summary>
        /// This binds to the native EndDoc under the C# name EndDocAPI, which finishes the job
        /// StartDoc opened.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "EndDoc",
            SetLastError = true, CharSet = CharSet.Auto)]
        public static extern long EndDocAPI(long hdc);

        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "EndPage",
            SetLastError = true, CharSet = CharSet.Auto)]
        public static extern long EndPage(long hdc);
        
        /// <summary>
        /// A fresh memory context holds only a 1x1 monochrome bitmap, so a bitmap must be selected
        /// into it before drawing.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "CreateCompatibleDC",
            SetLastError = true, CharSet = CharSet.Auto)]
        public static extern long CreateCompatibleDC(long hdc);

        /// <summary>
        /// Pass the original device context here, not the memory one, because a bitmap made
        /// compatible with a fresh memory context is monochrome.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "CreateCompatibleBitmap",
            SetLastError = true, CharSet = CharSet.Auto)]
        public static extern long CreateCompatibleBitmap(long hdc, long nWidth, long nHeight);

        /// <summary>
        /// BitBlt copies an nWidth by nHeight block from (xSrc, ySrc) in hSrcDC to (x, y) in
        /// hDestDC, combining the pixels as dwRop says; SRCCOPY overwrites the destination.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "BitBlt",
            SetLastError = true, CharSet = CharSet.Auto)]
        public static extern long BitBlt(long hDestDC, long x, long y, long nWidth, long nHeight, long hSrcDC, long xSrc, long ySrc, long dwRop);

        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "SetPixel",
            SetLastError = true, CharSet = CharSet.Auto)]
        public static extern long SetPixel(long hdc, long x, long y, long crColor);

        /// <summary>
        /// CreateIC takes the same arguments as CreateDC but returns a context only for queries
        /// such as GetDeviceCaps, not for drawing; release it with DeleteDC.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "CreateIC",
            SetLastError = true, CharSet = CharSet.Auto)]
        public static extern long CreateIC(string lpDriverName, string lpDeviceName, string lpOutput, long lpInitData);

        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "GetCurrentObject",
            SetLastError = true, CharSet = CharSet.Auto)]
        public static extern long GetCurrentObject(long hdc, long uObjectType);

        /// <summary>
        /// GetObject copies up to nCount bytes describing the object, such as a LOGPEN for a pen or
        /// a LOGFONT for a font, into lpObject.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "GetObjectA",
            SetLastError = true, CharSet = CharSet.Auto)]
        public static extern long GetObject(long hObject, long nCount, object lpObject);

        /// <summary>
        /// The lstrlen family counts characters up to, and not including, the terminating null.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "lstrlen",
            SetLastError = true, CharSet = CharSet.Auto)]
        public static extern long lstrlen(long lpsz);

        [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "lstrlenA",
            SetLastError = true, CharSet = CharSet.Auto)]
        public static extern long lstrlenA(long lpsz);

        [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "lstrlenW",
            SetLastError = true, CharSet = CharSet.Auto)]
        public static extern long lstrlenW(long lpsz);

        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "Sleep",
            SetLastError = true, CharSet = CharSet.Auto)]
        public static extern void Sleep(long dwMilliseconds);

        [System.Runtime.InteropServices.DllImport("winspool.drv", EntryPoint = "AdvancedDocumentPropertiesA",
            SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern long AdvancedDocumentProperties(long hwnd, long hPrinter, string pDeviceName, long pDevModeOutput, long pDevModeInput);

        [System.Runtime.InteropServices.DllImport("winspool.drv", EntryPoint = "DocumentProperties",
            SetLastError = true, CharSet = CharSet.Auto)]
        public static extern long DocumentProperties(long hwnd, long hPrinter, string pDeviceName, long pDevModeOutput, long pDevModeInput, long fMode);

        /// <summary>
        /// The new handle comes back through the out parameter, and a nonzero return means success.
        /// Each successful open needs a later ClosePrinter on that handle.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("winspool.drv", EntryPoint = "OpenPrinterA",
        SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern long OpenPrinter(string pPrinterName, out long phPrinter, PRINTER_DEFAULTS pDefault);

        [System.Runtime.InteropServices.DllImport("winspool.drv", EntryPoint = "ClosePrinter",
        SetLastError = true, CharSet = CharSet.Auto)]
        public static extern long ClosePrinter(long hPrinter);

        [System.Runtime.InteropServices.DllImport("winspool.drv", EntryPoint = "GetPrinterDataA",
        SetLastError = true, CharSet = CharSet.Auto)]
        public static extern long GetPrinterData(long hPrinter, string pValueName, long pType, byte pData, long nSize, long pcbNeeded);

        [System.Runtime.InteropServices.DllImport("winspool.drv", EntryPoint = "SetPrinterDataA",
        SetLastError = true, CharSet = CharSet.Auto)]
        public static extern long SetPrinterData(long hPrinter, string pValueName, long pType, byte pData, long nSize);

        [System.Runtime.InteropServices.DllImport("User32.dll", EntryPoint = "GetWindowRect",
        SetLastError = true, CharSet = CharSet.Auto)]
        public static extern long GetWindowRect(long hwnd, RECT lpRect);

        [System.Runtime.InteropServices.DllImport("User32.dll", EntryPoint = "GetClientRect",
        SetLastError = true, CharSet = CharSet.Auto)]
        public static extern long GetClientRect(long hwnd, RECT lpRect);

        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "Ellipse",
        SetLastError = true, CharSet = CharSet.Auto)]
        public static extern long Ellipse(long hdc, long X1, long Y1, long X2, long Y2);

        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "Rectangle",
        SetLastError = true, CharSet = CharSet.Auto)]
        public static extern long Rectangle(long hdc, long X1, long Y1, long X2, long Y2);

        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "MoveToEx",
        SetLastError = true, CharSet = CharSet.Auto)]
        public static extern long MoveToEx(long hdc, long x, long y, POINTAPI lpPoint);

        /// <summary>
        /// This binds to the same native MoveToEx but takes a number in place of the point struct,
        /// so a caller can pass 0 when it does not need the previous position.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "MoveToEx",
        SetLastError = true, CharSet = CharSet.Auto)]
        public static extern long MoveToExNull(long hdc, long x, long y, long lpPointNull);

        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "LineTo",
        SetLastError = true, CharSet = CharSet.Auto)]
        public static extern long LineTo(long hdc, long x, long y);

        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "Arc",
        SetLastError = true, CharSet = CharSet.Auto)]
        public static extern long Arc(long hdc, long X1, long Y1, long X2, long Y2, long X3, long Y3, long X4, long Y4);

        /// <summary>
        /// Deselect an object before deleting it by selecting the old object back, since an object
        /// still in a device context must not be deleted. Stock objects are never passed here.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "DeleteObject",
        SetLastError = true, CharSet = CharSet.Auto)]
        public static extern long DeleteObject(long hObject);

        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "GetStockObject",
        SetLastError = true, CharSet = CharSet.Auto)]
        public static extern long GetStockObject(long nIndex);

        /// <summary>
        /// SelectObject returns the object it replaced; keep that handle so it can be restored
        /// before the new object is deleted.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "SelectObject",
        SetLastError = true, CharSet = CharSet.Auto)]
        public static extern long SelectObject(long hdc, long hObject);

        /// <summary>
        /// SaveDC pushes the context's selected objects and modes and returns a positive level.
        /// RestoreDC with that level, or -1 for the latest save, returns to that state and drops
        /// any later saves.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "SaveDC",
        SetLastError = true, CharSet = CharSet.Auto)]
        public static extern long SaveDC(long hdc);

        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "RestoreDC",
        SetLastError = true, CharSet = CharSet.Auto)]
        public static extern long RestoreDC(long hdc, long nSavedDC);

        /// <summary>
        /// GetDC returns a window's display context, and hwnd 0 gives the whole screen; pair each
        /// call with ReleaseDC on the same window.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("User32.dll", EntryPoint = "GetDC",
        SetLastError = true, CharSet = CharSet.Auto)]
        public static extern long GetDC(long hwnd);

        [System.Runtime.InteropServices.DllImport("User32.dll", EntryPoint = "ReleaseDC",
        SetLastError = true, CharSet = CharSet.Auto)]
        public static extern long ReleaseDC(long hwnd, long hdc);

        /// <summary>
        /// This call, like the pen and font creators, returns a new GDI object that the caller
        /// selects, uses and finally frees with DeleteObject.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "CreateBrushIndirect",
        SetLastError = true, CharSet = CharSet.Auto)]
        public static extern long CreateBrushIndirect(LOGBRUSH lpLogBrush);

        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "CreatePen",
        SetLastError = true, CharSet = CharSet.Auto)]
        public static extern long CreatePen(long nPenStyle, long nWidth, long crColor);

        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "CreatePenIndirect",
        SetLastError = true, CharSet = CharSet.Auto)]
        public static extern long CreatePenIndirect(LOGPEN lpLogPen);

        /// <summary>
        /// dwPenStyle ORs a PS_ style with end-cap bits, for example PS_DASH | PS_ENDCAP_FLAT =
        /// 0x201. lplb supplies the color, and lpStyle with dwStyleCount gives a custom dash
        /// pattern.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "ExtCreatePen",
        SetLastError = true, CharSet = CharSet.Auto)]
        public static extern long ExtCreatePen(long dwPenStyle, long dwWidth, LOGBRUSH lplb, long dwStyleCount, object lpStyle);

        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "AbortPath",
        SetLastError = true, CharSet = CharSet.Auto)]
        public static extern long AbortPath(long hdc);

        /// <summary>
        /// Path calls run in order: BeginPath, then drawing that is recorded instead of shown, then
        /// EndPath, then one consumer such as FillPath or PathToRegion. AbortPath discards the path
        /// instead.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "BeginPath",
        SetLastError = true, CharSet = CharSet.Auto)]
        public static extern long BeginPath(long hdc);

        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "EndPath",
        SetLastError = true, CharSet = CharSet.Auto)]
        public static extern long EndPath(long hdc);

        /// <summary>
        /// FillPath fills the closed path with the current brush and fill mode, then discards the
        /// path.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "FillPath",
        SetLastError = true, CharSet = CharSet.Auto)]
        public static extern long FillPath(long hdc);

        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "FlattenPath",
        SetLastError = true, CharSet = CharSet.Auto)]
        public static extern long FlattenPath(long hdc);

        [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "GetFullPathName",
        SetLastError = true, CharSet = CharSet.Auto)]
        public static extern long GetFullPathName(string lpFileName, long nBufferLength, string lpBuffe, long lpFilePart);

        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "GetPath",
        SetLastError = true, CharSet = CharSet.Auto)]
        public static extern long GetPath(long hdc, POINTAPI lpPoint, byte lpTypes, long nSize);

        [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "GetShortPathNameA",
        SetLastError = true, CharSet = CharSet.Auto)]
        public static extern long GetShortPathName(string lpszLongPath, string lpszShortPath, long cchBuffer);

        /// <summary>
        /// PathToRegion turns the closed path into a new region that the caller frees with
        /// DeleteObject, and it discards the path.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "PathToRegion",
        SetLastError = true, CharSet = CharSet.Auto)]
        public static extern long PathToRegion(long hdc);

        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "SearchPathA",
        SetLastError = true, CharSet = CharSet.Auto)]
        public static extern long SearchPath(string lpPath, string lpFileName, string lpExtension, long nBufferLength, string lpBuffer, long lpFilePart);

        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "Polygon",
        SetLastError = true, CharSet = CharSet.Auto)]
        public static extern long Polygon(long hdc, POINTAPI lpPoint, long nCount);

        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "Polyline",
        SetLastError = true, CharSet = CharSet.Auto)]
        public static extern long Polyline(long hdc, POINTAPI lpPoint, long nCount);

        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "PolylineTo",
        SetLastError = true, CharSet = CharSet.Auto)]
        public static extern long PolylineTo(long hdc, POINTAPI lppt, long cCount);

        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "PolyPolygon",
        SetLastError = true, CharSet = CharSet.Auto)]
        public static extern long PolyPolygon(long hdc, POINTAPI lpPoint, long lpPolyCounts, long nCount);

        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "PolyPolyline",
        SetLastError = true, CharSet = CharSet.Auto)]
        public static extern long PolyPolyline(long hdc, POINTAPI lppt, long lpdwPolyPoints);

        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "SetPolyFillMode",
        SetLastError = true, CharSet = CharSet.Auto)]
        public static extern long SetPolyFillMode(long hdc, long nPolyFillMode);

        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "CreatePolygonRgn",
        SetLastError = true, CharSet = CharSet.Auto)]
        public static extern long CreatePolygonRgn(POINTAPI lpPoint, long nCount, long nPolyFillMode);

        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "CreatePolyPolygonRgn",
        SetLastError = true, CharSet = CharSet.Auto)]
        public static extern long CreatePolyPolygonRgn(POINTAPI lpPoint, long lpPolyCounts, long nCount, long nPolyFillMode);

        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "TextOutA",
        SetLastError = true, CharSet = CharSet.Auto)]
        public static extern long TextOut(long hdc, long x, long y, string lpString, long nCount);

        /// <summary>
        /// The function at lpEnumFontProc is called once per font matching lpLogFont's face name
        /// and character set; dw must be 0.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "EnumFontFamiliesExA",
        SetLastError = true, CharSet = CharSet.Auto)]
        public static extern long EnumFontFamiliesEx(long hdc, LOGFONT lpLogFont, long lpEnumFontProc, ref long lParam, long dw);

        /// <summary>
        /// A negative nHeight requests character height. For example, 12 pt at LOGPIXELSY 600 gives
        /// -(12 * 600 / 72) = -100.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "CreateFontA",
        SetLastError = true, CharSet = CharSet.Auto)]
        public static extern long CreateFont(long nHeight, long nWidth, long nEscapement, long nOrientation, long fnWeight, long fdwItalic, long fdwUnderline, long fdwStrikeOut, long fdwCharSet, long fdwOutputPrecision, long fdwClipPrecision, long fdwQuality, long fdwPitchAndFamily, string lpszFace);

        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "CreateFontIndirectA",
        SetLastError = true, CharSet = CharSet.Auto)]
        public static extern long CreateFontIndirect(LOGFONT lpLogFont);

        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "GetTextMetricsA",
        SetLastError = true, CharSet = CharSet.Auto)]
        public static extern long GetTextMetrics(long hdc, TEXTMETRIC lpMetrics);

        /// <summary>
        /// Extents take effect only under MM_ISOTROPIC and MM_ANISOTROPIC, so set the mapping mode
        /// before calling SetWindowExtEx or SetViewportExtEx.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "SetMapMode",
        SetLastError = true, CharSet = CharSet.Auto)]
        public static extern long SetMapMode(long hdc, long nMapMode);

        /// <summary>
        /// In MM_ISOTROPIC, set the window extent before the viewport extent, because the viewport
        /// is adjusted to keep the window's aspect ratio.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "SetWindowExtEx",
        SetLastError = true, CharSet = CharSet.Auto)]
        public static extern long SetWindowExtEx(long hdc, long nx, long ny, size lpSize);

        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "SetWindowOrgEx",
        SetLastError = true, CharSet = CharSet.Auto)]
        public static extern long SetWindowOrgEx(long hdc, long nx, long ny, POINTAPI lpPoint);

        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "SetViewportExtEx",
        SetLastError = true, CharSet = CharSet.Auto)]
        public static extern long SetViewportExtEx(long hdc, long nx, long ny, size lpSize);

        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "SetViewportOrgEx",
        SetLastError = true, CharSet = CharSet.Auto)]
        public static extern long SetViewportOrgEx(long hdc, long nx, long ny, POINTAPI lpPoint);

        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "GetViewportExtEx",
        SetLastError = true, CharSet = CharSet.Auto)]
        public static extern long GetViewportExtEx(long hdc, size lpSize);

        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "GetWindowExtEx",
        SetLastError = true, CharSet = CharSet.Auto)]
        public static extern long GetWindowExtEx(long hdc, size lpSize);

        /// <summary>
        /// On a printer, the GetDeviceCaps indices describe the printable area, not the whole
        /// sheet.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "GetDeviceCaps",
        SetLastError = true, CharSet = CharSet.Auto)]
        public static extern long GetDeviceCaps(long hdc, long nIndex);

        /// <summary>
        /// LPtoDP and DPtoLP convert nCount points in place between logical and device units, under
        /// the current mapping mode and world transform.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "LPtoDP",
        SetLastError = true, CharSet = CharSet.Auto)]
        public static extern long LPtoDP(long hdc, POINTAPI lpPoint, long nCount);

        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "DPtoLP",
        SetLastError = true, CharSet = CharSet.Auto)]
        public static extern long DPtoLP(long hdc, POINTAPI lpPoint, long nCount);

        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "SetGraphicsMode",
        SetLastError = true, CharSet = CharSet.Auto)]
        public static extern long SetGraphicsMode(long hdc, LOGFONT lpLogFont, long iMode);

        /// <summary>
        /// The XFORM given here applies to all later drawing in the context.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "SetWorldTransform",
        SetLastError = true, CharSet = CharSet.Auto)]
        public static extern long SetWorldTransform(long hdc, XFORM lpXform);

        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "EnumFontFamiliesExA",
        SetLastError = true, CharSet = CharSet.Auto)]
        public static extern long GetWorldTransform(long hdc, XFORM lpXform);

        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "EnumFontFamiliesExA",
        SetLastError = true, CharSet = CharSet.Auto)]
        public static extern long ModifyWorldTransform(long hdc, XFORM lpXform, long iMode);
    }
}
