/*
 * Builds and decodes three layers of license codes. Each is held as a string of '0' and '1'
 * characters, bit-inverted and written as hex. ReturnProdKey packs a product code, a version code
 * and the current local time into 40 bits. returnCDKey puts a 32-bit value taken from this
 * machine's processor ID in front of it, making 72 bits. ReturnRegKey builds a fresh product key
 * from a CD key and interleaves it bit by bit with the same machine value. The Return...Details
 * methods reverse a layer, and the small wrappers near the end turn failures into false, "Error"
 * or an exception message.
 */
using System;
using System.Collections;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace ObviRel
{
    public static class ModTimepaq
    {
        /// <summary>
        /// With BoolActual true, returns the ProcessorId of each Win32_Processor instance joined by
        /// ", ". Otherwise it keeps the first 7 characters as hex and returns them again as
        /// lowercase hex with no leading zeros.
        /// </summary>
        public static string GetKey(bool BoolActual = false)
        {
            // "." names the local computer in the WMI moniker, so the query always describes the
            // machine running this code.
            string computerMachine = ".";
            string firstKey;
            object svrObj, objProcessors;

            svrObj = WbemScripting.Winmgmts.GetObject("winmgmts:" +
                        "{impersonationLevel=impersonate}!\\\\" +
                        computerMachine + "\\root\\cimv2");

            objProcessors = NewLateBinding.LateGet(svrObj, null, "ExecQuery", new object[] { "Select * from Win32_Processor" }, null, null, null);
            firstKey = "";
            // Each ID is appended after a ", " separator, so the string begins with a stray
            // separator that the next step strips.
            foreach (object objItem in (IEnumerable)objProcessors)
            {
                firstKey = Conversions.ToString(Operators.ConcatenateObject(firstKey + ", ", NewLateBinding.LateGet(objItem, null, "ProcessorId", new object[0], null, null, null)));
            }

            // The guard matters because an empty result (no processors returned) would make
            // Substring(2) throw.
            if (firstKey.Length > 0)
            {
                firstKey = firstKey.Substring(2);
            }

            if (BoolActual)
            {
                return firstKey;
            }

            // Seven hex characters hold at most 28 bits, so the value fits the 32-bit machine
            // field that returnCDKey pads to. If no ID came back, the empty string makes the
            // conversion below throw.
            if (firstKey.Length > 7)
            {
                firstKey = firstKey.Substring(0, 7);
            }

            // Changing from hex string to binary string
            firstKey = Convert.ToString(Convert.ToUInt64(firstKey, 16));

            // The hex is converted to decimal text and then to binary text, e.g. "1A" becomes "26"
            // and then "11010".
            firstKey = Convert.ToString(Convert.ToInt64(firstKey), 2);

            if (firstKey.Length > 30)
            {
                firstKey = firstKey.Substring(0, 30);
            }

            // Again Changing from binary string to hexdecimal
            long intFirstKey = (long)Convert.ToUInt64(firstKey, 2);
            // The result is lowercase hex with no leading zeros; returnCDKey and ReturnUniqueKey
            // parse it back with base 16.
            firstKey = Convert.ToString(intFirstKey, 16);

            return firstKey;
        }

        /// <summary>
        /// Packs 40 bits in this order: 5-bit product, 3-bit version, two-digit year (6), month
        /// (4), day (5), hour (5), minute (6) and second (6). It then inverts every bit and returns
        /// lowercase hex.
        /// </summary>
        public static string ReturnProdKey(string Prod, string Ver)
        {
            // Uses local time, so calls made in different seconds give different keys for the same
            // product and version.
            DateTime TempDateTime = DateAndTime.Now;
            string stryy, strMM, strdd, strHH, strmm, strss;     // Date variables to store year,month,day,hour,minute
            string BinProd, BinVer;
            string TempStr;
            long LngTempValue;
            stryy = Strings.Format(TempDateTime, "yy");
            strMM = Strings.Format(TempDateTime, "MM");
            strdd = Strings.Format(TempDateTime, "dd");
            strHH = Strings.Format(TempDateTime, "HH");
            strmm = Strings.Format(TempDateTime, "mm");
            strss = Strings.Format(TempDateTime, "ss");

            BinProd = "";
            BinVer = "";
            TempStr = "";

            // Each width covers its range: 6 bits hold 0-63 for the year and 0-59 for minutes and
            // seconds, 5 bits hold days 1-31 and hours 0-23, and 4 bits hold months 1-12. For
            // example, hour 9 becomes "1001" and is padded to "01001".
            stryy = Convert.ToString(Convert.ToInt16(stryy), 2);
            stryy = PaddWithZero(stryy, 6);

            strMM = Convert.ToString(Convert.ToInt16(strMM), 2);
            strMM = PaddWithZero(strMM, 4);

            strdd = Convert.ToString(Convert.ToInt16(strdd), 2);
            strdd = PaddWithZero(strdd, 5);

            strHH = Convert.ToString(Convert.ToInt16(strHH), 2);
            strHH = PaddWithZero(strHH, 5);

            strmm = Convert.ToString(Convert.ToInt16(strmm), 2);
            strmm = PaddWithZero(strmm, 6);

            strss = Convert.ToString(Convert.ToInt16(strss), 2);
            strss = PaddWithZero(strss, 6);

            // Matching is exact and case-sensitive here, unlike ReturnProductString. An unknown
            // product leaves BinProd empty, so the total falls short of 40 and the method returns
            // "Error".
            switch (Prod)
            {
                case "TIMEPAQ":
                    BinProd = "00001";
                    break;
                case "EXCELID":
                    BinProd = "00010";
                    break;
                case "EXCELTIME":
                    BinProd = "00011";
                    break;
            }

            // An unknown version likewise leaves BinVer empty and ends in "Error".
            switch (Ver)
            {
                case "CLASSIC":
                    BinVer = "001";
                    break;
                case "ELITE":
                    BinVer = "010";
                    break;
                case "PROFESSIONAL":
                    BinVer = "011";
                    break;
            }

            TempStr = BinProd + BinVer + stryy + strMM + strdd + strHH + strmm + strss;

            if (TempStr.Length != 40)
            {
                return "Error";
            }

            // For example, the TIMEPAQ code 00001 is stored as 11110; ReturnProductKeyDetails
            // inverts it again before slicing.
            TempStr = InverseOfBit(TempStr);

            // Again Changing from binary string to hexdecimal
            LngTempValue = Convert.ToInt64(TempStr, 2);
            // All three product codes start with 0, which becomes 1 after inversion, so a valid
            // key always has the full 10 hex digits (40 bits).
            TempStr = Convert.ToString(LngTempValue, 16);

            return TempStr;
        }

        /// <summary>
        /// Swaps '0' and '1' through a temporary '*' so the second replace does not undo the first.
        /// Other characters pass through unchanged, except that any '*' already present comes out
        /// as '0'. Applying it twice restores a pure binary string.
        /// </summary>
        public static string InverseOfBit(string TempStr)
        {
            string RetStr = "";
            RetStr = TempStr;
            RetStr = RetStr.Replace("1", "*");
            RetStr = RetStr.Replace("0", "1");
            RetStr = RetStr.Replace("*", "0");
            return RetStr;
        }

        /// <summary>
        /// Reverses ReturnProdKey. It parses the hex, restores the 40-bit width, inverts the bits
        /// and slices the same fields. RetValue "0" gives the product name, "1" the version name
        /// and "2" a date-time string; any other value returns an empty string.
        /// </summary>
        public static string ReturnProductKeyDetails(string ProdKey, string RetValue)
        {
            string TempProd, TempYear, TempMonth, TempDay, TempHour, tempMinute, TempSecond;
            string TempStr, ProdType;
            long LngTempValue;

            TempStr = "";
            TempDay = "";
            TempMonth = "";
            TempYear = "";
            TempHour = "";
            TempSecond = "";
            tempMinute = "";
            TempProd = "";
            ProdType = "";

            // Non-hex characters or more than 16 hex digits make this throw; the wrappers below
            // catch that.
            LngTempValue = Convert.ToInt64(Strings.UCase(ProdKey), 16);
            TempStr = Convert.ToString(LngTempValue, 2);
            // Padding restores leading zeros lost in the hex form, so the field offsets below line
            // up.
            TempStr = PaddWithZero(TempStr, 40);
            TempStr = InverseOfBit(TempStr);

            TempProd = TempStr.Substring(0, 5);
            ProdType = TempStr.Substring(5, 3);
            TempYear = TempStr.Substring(8, 6);
            TempMonth = TempStr.Substring(14, 4);
            TempDay = TempStr.Substring(18, 5);
            TempHour = TempStr.Substring(23, 5);
            tempMinute = TempStr.Substring(28, 6);
            TempSecond = TempStr.Substring(34, 6);

            // An unknown 5-bit or 3-bit code decodes to an empty string rather than throwing.
            TempProd = ReturnProductString(false, TempProd);
            ProdType = ReturnVersionString(false, ProdType);

            // Each field is shown as two digits, e.g. a day field of 00101 becomes "05".
            TempYear = Strings.Format(Convert.ToInt16(TempYear, 2), "00");
            TempMonth = Strings.Format(Convert.ToInt16(TempMonth, 2), "00");
            TempDay = Strings.Format(Convert.ToInt16(TempDay, 2), "00");
            TempHour = Strings.Format(Convert.ToInt16(TempHour, 2), "00");
            tempMinute = Strings.Format(Convert.ToInt16(tempMinute, 2), "00");
            TempSecond = Strings.Format(Convert.ToInt16(TempSecond, 2), "00");

            switch (RetValue)
            {
                case "0":

                    return TempProd;

                case "1":

                    return ProdType;

                case "2":

                    // The century is fixed at 20, giving "20yy-MM-dd HH:mm:ss". The 4- to 6-bit
                    // fields can hold impossible values such as month 13, which make the wrappers'
                    // date parse fail.
                    return "20" + TempYear + "-" + TempMonth + "-" + TempDay + " " + TempHour + ":" + tempMinute + ":" + TempSecond;
            }

            return "";
        }

        /// <summary>
        /// Maps product names and 5-bit codes in either direction: BoolBinary true turns a name
        /// into a code, false turns a code into a name. Input is upper-cased and matched with
        /// Contains, so text around the name still matches; no match returns an empty string.
        /// </summary>
        public static string ReturnProductString(bool BoolBinary, string TempValue)
        {
            string RetStr, TempStr;

            TempStr = Strings.UCase(TempValue);
            RetStr = "";

            if (BoolBinary)
            {
                if (TempStr.Contains("TIMEPAQ"))
                {
                    RetStr = "00001";
                }
                else if (TempStr.Contains("EXCELID"))
                {
                    RetStr = "00010";
                }
                else if (TempStr.Contains("EXCELTIME"))
                {
                    RetStr = "00011";
                }
            }
            else
            {
                if (TempStr.Contains("00001"))
                {
                    RetStr = "TIMEPAQ";
                }
                else if (TempStr.Contains("00010"))
                {
                    RetStr = "EXCELID";
                }
                else if (TempStr.Contains("00011"))
                {
                    RetStr = "EXCELTIME";
                }
            }

            return RetStr;
        }

        /// <summary>
        /// Does the same for version names and 3-bit codes, with the same Contains matching and the
        /// same empty result when nothing matches.
        /// </summary>
        public static string ReturnVersionString(bool BoolBinary, string TempValue)
        {
            string RetStr, TempStr;

            TempStr = Strings.UCase(TempValue);
            RetStr = "";

            if (BoolBinary)
            {
                if (TempStr.Contains("CLASSIC"))
                {
                    RetStr = "001";
                }
                else if (TempStr.Contains("ELITE"))
                {
                    RetStr = "010";
                }
                else if (TempStr.Contains("PROFESSIONAL"))
                {
                    RetStr = "011";
                }
            }
            else
            {
                if (TempStr.Contains("001"))
                {
                    RetStr = "CLASSIC";
                }
                else if (TempStr.Contains("010"))
                {
                    RetStr = "ELITE";
                }
                else if (TempStr.Contains("011"))
                {
                    RetStr = "PROFESSIONAL";
                }
            }

            return RetStr;
        }

        /// <summary>
        /// Binds a product key to this machine. The 32-bit GetKey value plus the 40-bit product key
        /// make 72 bits, which are inverted and split into two 36-bit halves. Each half is written
        /// as 9 hex digits, and the second half is emitted first, giving an 18-character key.
        /// </summary>
        public static string returnCDKey(string ProdKey)
        {
            string TempStr;
            string TempFirstPart, TempSecondPart;
            long LngFirstPart, LngSecondPart;
            long LngTempValue;
            string BinTempFirstPart, BinTempSecondPart;
            string BinMacAdd, BinTempProdKey, BinTempCDKey;

            TempFirstPart = "";
            TempSecondPart = "";
            LngFirstPart = 0;
            LngSecondPart = 0;

            // The machine value always comes from the computer running this call, not from the
            // product key.
            LngTempValue = Convert.ToInt64(GetKey(), 16);
            BinMacAdd = Convert.ToString(LngTempValue, 2);
            BinMacAdd = PaddWithZero(BinMacAdd, 32);

            LngTempValue = Convert.ToInt64(ProdKey, 16);
            BinTempProdKey = Convert.ToString(LngTempValue, 2);
            BinTempCDKey = "";
            // PaddWithZero never truncates, so a product key over 40 bits or a machine value over
            // 32 bits changes the total from 72 and yields "Error".
            BinTempProdKey = PaddWithZero(BinTempProdKey, 40);

            BinTempCDKey = BinMacAdd + BinTempProdKey;
            BinTempFirstPart = "";
            BinTempSecondPart = "";

            if (BinTempCDKey.Length != 72)
            {
                BinTempCDKey = "Error";
                return BinTempCDKey;
            }

            BinTempCDKey = InverseOfBit(BinTempCDKey);
            // 36 bits are exactly 9 hex digits, so padding each half to 9 keeps the fixed layout
            // that ReturnDetailsFromCDKey splits at position 9.
            BinTempFirstPart = BinTempCDKey.Substring(0, 36);
            BinTempSecondPart = BinTempCDKey.Substring(36, 36);

            LngFirstPart = Convert.ToInt64(BinTempFirstPart, 2);
            LngSecondPart = Convert.ToInt64(BinTempSecondPart, 2);

            TempFirstPart = Convert.ToString(LngFirstPart, 16);
            TempSecondPart = Convert.ToString(LngSecondPart, 16);
            TempFirstPart = PaddWithZero(TempFirstPart, 9);
            TempSecondPart = PaddWithZero(TempSecondPart, 9);

            // ReturnDetailsFromCDKey undoes this half swap first.
            TempStr = TempSecondPart + TempFirstPart;

            return TempStr;
        }

        /// <summary>
        /// Reverses returnCDKey. RetValue "0" gives the product, "1" the version, "2" the date
        /// string, "3" the embedded product key as hex and "4" the machine value as decimal text;
        /// any other value returns the 72-character de-inverted bit string.
        /// </summary>
        public static string ReturnDetailsFromCDKey(string CDKey, string RetValue)
        {
            string TempFirstPart, TempSecondPart;
            long LngFirstPart, LngSecondPart;
            string BinTempFirstPart, BinTempSecondPart;
            string TempStr, TempProdKey, TempMacAdd;

            LngFirstPart = 0;
            LngSecondPart = 0;
            TempStr = CDKey;
            TempProdKey = "";

            // Only the length is checked here; non-hex characters throw in the conversions below.
            if (TempStr.Length != 18)
            {
                TempStr = "Error";
                return TempStr;
            }

            // Swapping the two 9-character halves restores the order returnCDKey had before its
            // final swap.
            TempFirstPart = TempStr.Substring(0, 9);
            TempSecondPart = TempStr.Substring(9, 9);
            TempStr = TempSecondPart + TempFirstPart;

            TempFirstPart = TempStr.Substring(0, 9);
            TempSecondPart = TempStr.Substring(9, 9);

            LngFirstPart = Convert.ToInt64(TempFirstPart, 16);
            LngSecondPart = Convert.ToInt64(TempSecondPart, 16);
            TempFirstPart = Convert.ToString(LngFirstPart, 2);
            TempSecondPart = Convert.ToString(LngSecondPart, 2);

            // Padding restores the leading zeros dropped by the hex form, so each half is exactly
            // 36 bits.
            TempFirstPart = PaddWithZero(TempFirstPart, 36);
            TempSecondPart = PaddWithZero(TempSecondPart, 36);

            TempStr = InverseOfBit(TempFirstPart + TempSecondPart);
            BinTempFirstPart = TempStr.Substring(0, 32);
            // Bits 0-31 are the machine value, kept as decimal text; ReturnRegKey and
            // FormatUniqueKey parse it as base 10.
            TempMacAdd = Convert.ToString(Convert.ToInt64(BinTempFirstPart, 2));
            BinTempSecondPart = TempStr.Substring(32, 40);
            // Bits 32-71 are the product key; leading zeros vanish in this hex form, and
            // ReturnProductKeyDetails pads them back to 40 bits.
            TempProdKey = Convert.ToString(Convert.ToInt64(BinTempSecondPart, 2), 16);

            string TempProduct;
            string TempVersion;
            string TempDate;

            // All three fields are decoded on every call, whatever RetValue asks for.
            TempProduct = ReturnProductKeyDetails(TempProdKey, "0");
            TempVersion = ReturnProductKeyDetails(TempProdKey, "1");
            TempDate = ReturnProductKeyDetails(TempProdKey, "2");

            switch (RetValue)
            {
                case "0":
                    return TempProduct;

                case "1":
                    return TempVersion;

                case "2":
                    return TempDate;

                case "3":

                    return TempProdKey;

                case "4":

                    return TempMacAdd;

                default:

                    return TempStr;
            }
        }

        /// <summary>
        /// Left-pads with '0' to TempLength, e.g. ("101", 6) gives "000101". Longer input is
        /// returned unchanged, not truncated. The pad source holds 100 zeros; callers here pad to
        /// at most 72.
        /// </summary>
        public static string PaddWithZero(string TempStr, short TempLength)
        {
            string Temp;
            Temp = "0000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000";

            if (TempStr.Length >= TempLength)
            {
                return TempStr;
            }
            else
            {
                return Temp.Substring(0, TempLength - TempStr.Length) + TempStr;
            }
        }

        /// <summary>
        /// Issues a registration key from a CD key. It keeps the CD key's machine value and product
        /// but builds a new product key from the current time and the given version. It then
        /// interleaves the 32+40 bits, inverts them and returns two 9-digit hex halves, 18
        /// characters in all.
        /// </summary>
        public static string ReturnRegKey(string CDKey, string TempVersion)
        {
            string TempMAC = ReturnDetailsFromCDKey(CDKey, "4");

            string BinTempMAC;
            // A CD key of the wrong length yields "Error" here, and parsing that as a number
            // throws.
            BinTempMAC = Convert.ToString(Convert.ToInt64(TempMAC), 2);
            BinTempMAC = PaddWithZero(BinTempMAC, 32);

            string TempProduct = ReturnDetailsFromCDKey(CDKey, "0");
            // An unknown TempVersion makes ReturnProdKey return "Error", and the hex parse on the
            // next lines then throws.
            string TempProdKey = ReturnProdKey(TempProduct, TempVersion);
            string BinTempProdKey;
            BinTempProdKey = Convert.ToString(Convert.ToInt64(TempProdKey, 16), 2);
            BinTempProdKey = PaddWithZero(BinTempProdKey, 40);

            string TempRegKey = "";
            string FirstPart, SecondPart;
            long BinFirstPart, BinSecondPart;

            FirstPart = "";
            SecondPart = "";
            BinFirstPart = 0;
            BinSecondPart = 0;

            TempRegKey = BinTempMAC + BinTempProdKey;
            string TempDate = ReturnDetailsFromCDKey(CDKey, "3");

            if (TempRegKey.Length != 72)
            {
                TempRegKey = "Error";
                return TempRegKey;
            }

            FirstPart = TempRegKey.Substring(0, 36);
            SecondPart = TempRegKey.Substring(36, 36);

            TempRegKey = "";
            // For each position, takes one bit from the second half and then one from the first.
            // For example, first "10..." and second "01..." start the result as "0110...".
            for (short i = 1; i <= 36; i++)
            {
                TempRegKey = TempRegKey + SecondPart.Substring(i - 1, 1) + FirstPart.Substring(i - 1, 1);
            }

            TempRegKey = InverseOfBit(TempRegKey);
            FirstPart = TempRegKey.Substring(0, 36);
            SecondPart = TempRegKey.Substring(36, 36);

            BinFirstPart = Convert.ToInt64(FirstPart, 2);
            BinSecondPart = Convert.ToInt64(SecondPart, 2);

            FirstPart = Convert.ToString(BinFirstPart, 16);
            SecondPart = Convert.ToString(BinSecondPart, 16);

            FirstPart = PaddWithZero(FirstPart, 9);
            SecondPart = PaddWithZero(SecondPart, 9);

            // Unlike returnCDKey, the halves are joined in order without a swap.
            return FirstPart + SecondPart;
        }

        /// <summary>
        /// Reverses ReturnRegKey with the same RetValue codes as ReturnDetailsFromCDKey, except
        /// that "4" passes the machine value through FormatUniqueKey. That makes it match what
        /// ReturnUniqueKey gives on the machine whose GetKey went into the CD key.
        /// </summary>
        public static string ReturnDetailsFromRegKey(string RegKey, string RetValue)
        {
            string TempFirstPart, TempSecondPart;
            long LngFirstPart, LngSecondPart;
            string BinTempFirstPart, BinTempSecondPart;
            string TempStr, TempProdKey, TempMacAdd;

            LngFirstPart = 0;
            LngSecondPart = 0;
            TempStr = RegKey;
            TempProdKey = "";

            if (TempStr.Length != 18)
            {
                TempStr = "Error";
                return TempStr;
            }

            TempFirstPart = TempStr.Substring(0, 9);
            TempSecondPart = TempStr.Substring(9, 9);

            LngFirstPart = Convert.ToInt64(TempFirstPart, 16);
            LngSecondPart = Convert.ToInt64(TempSecondPart, 16);
            TempFirstPart = Convert.ToString(LngFirstPart, 2);
            TempSecondPart = Convert.ToString(LngSecondPart, 2);

            TempFirstPart = PaddWithZero(TempFirstPart, 36);
            TempSecondPart = PaddWithZero(TempSecondPart, 36);

            TempStr = InverseOfBit(TempFirstPart + TempSecondPart);
            TempFirstPart = "";
            TempSecondPart = "";

            // Odd positions (counting from 1) came from the second 36-bit half and even positions
            // from the first. Rejoining them as first+second gives the 32-bit machine value
            // followed by the 40-bit product key.
            for (short i = 1; i <= 72; i++)
            {
                if (i % 2 == 1)
                {
                    TempSecondPart = TempSecondPart + TempStr.Substring(i - 1, 1);
                }
                else
                {
                    TempFirstPart = TempFirstPart + TempStr.Substring(i - 1, 1);
                }
            }

            TempStr = TempFirstPart + TempSecondPart;
            BinTempFirstPart = TempStr.Substring(0, 32);
            TempMacAdd = Convert.ToString(Convert.ToInt64(BinTempFirstPart, 2));
            BinTempSecondPart = TempStr.Substring(32, 40);
            TempProdKey = Convert.ToString(Convert.ToInt64(BinTempSecondPart, 2), 16);

            string TempProduct;
            string TempVersion;
            string TempDate;

            TempProduct = ReturnProductKeyDetails(TempProdKey, "0");
            TempVersion = ReturnProductKeyDetails(TempProdKey, "1");
            TempDate = ReturnProductKeyDetails(TempProdKey, "2");

            switch (RetValue)
            {
                case "0":
                    return TempProduct;

                case "1":
                    return TempVersion;

                case "2":
                    return TempDate;

                case "3":

                    return TempProdKey;

                case "4":

                    return FormatUniqueKey(TempMacAdd);

                default:

                    return TempStr;
            }
        }

        /// <summary>
        /// Takes decimal text, inverts its 32-bit binary form and returns the result as decimal
        /// text. For example, "5" is 101, which padded and inverted gives 4294967290, and "0" gives
        /// 4294967295.
        /// </summary>
        public static string FormatUniqueKey(string Key)
        {
            string TempStr = Key;

            TempStr = Convert.ToString(Convert.ToInt64(TempStr), 2);
            TempStr = PaddWithZero(TempStr, 32);
            TempStr = InverseOfBit(TempStr);

            return Convert.ToString(Convert.ToInt64(TempStr, 2));
        }

        /// <summary>
        /// A key is valid when its embedded date parses and, written as yyyy-MM-dd, sorts after a
        /// fixed cutoff. Ordinal comparison works because the fixed-width format puts year, month
        /// and day in order. Any exception, from bad hex to an impossible month, gives false.
        /// </summary>
        public static bool ReturnProductKey_ValidOrNot(string ProductKey)
        {
            try
            {
                string TempDate = ReturnProductKeyDetails(ProductKey, "2");
                DateTime TempDateTime = Conversions.ToDate(TempDate);

                if (string.CompareOrdinal(Strings.Format(TempDateTime, "yyyy-MM-dd"), "2012-01-01") > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the date string when valid, "Error" when the date is on or before the cutoff, or
        /// the exception message when decoding or parsing fails. Failure can therefore come back as
        /// more than one kind of text.
        /// </summary>
        public static string ReturnProductKey_DateString(string ProductKey)
        {
            try
            {
                string TempDate = ReturnProductKeyDetails(ProductKey, "2");
                DateTime TempDateTime = Conversions.ToDate(TempDate);

                if (string.CompareOrdinal(Strings.Format(TempDateTime, "yyyy-MM-dd"), "2012-01-01") > 0)
                {
                    return TempDate;
                }
                else
                {
                    return "Error";
                }
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// An unknown product code returns an empty string; exceptions come back as their message
        /// text.
        /// </summary>
        public static string ReturnProductKey_Product(string ProductKey)
        {
            try
            {
                string stProduct = ReturnProductKeyDetails(ProductKey, "0");
                return stProduct;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        public static string ReturnProductKey_Version(string ProductKey)
        {
            try
            {
                string stProdVersion = ReturnProductKeyDetails(ProductKey, "1");
                return stProdVersion;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// Applies the same cutoff check to the date decoded from a CD key. A wrong-length key
        /// returns "Error", which fails to parse as a date and so gives false.
        /// </summary>
        public static bool ReturnCDKey_ValidOrNot(string CDKey)
        {
            try
            {
                string TempDate = ReturnDetailsFromCDKey(CDKey, "2");
                DateTime TempDateTime = Conversions.ToDate(TempDate);

                if (string.CompareOrdinal(Strings.Format(TempDateTime, "yyyy-MM-dd"), "2012-01-01") > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static string ReturnCDKey_DateString(string CDKey)
        {
            try
            {
                string TempDate = ReturnDetailsFromCDKey(CDKey, "2");
                DateTime TempDateTime = Conversions.ToDate(TempDate);

                if (string.CompareOrdinal(Strings.Format(TempDateTime, "yyyy-MM-dd"), "2012-01-01") > 0)
                {
                    return TempDate;
                }
                else
                {
                    return "Error";
                }
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// A wrong-length CD key returns "Error" straight from ReturnDetailsFromCDKey, not through
        /// the catch.
        /// </summary>
        public static string ReturnCDKey_Product(string CDKey)
        {
            try
            {
                string stProduct = ReturnDetailsFromCDKey(CDKey, "0");
                return stProduct;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        public static string ReturnCDKey_Version(string CDKey)
        {
            try
            {
                string stProdVersion = ReturnDetailsFromCDKey(CDKey, "1");
                return stProdVersion;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// Applies the same cutoff check to the date decoded from a registration key.
        /// </summary>
        public static bool ReturnRegKey_ValidOrNot(string RegKey)
        {
            try
            {
                string TempDate = ReturnDetailsFromRegKey(RegKey, "2");
                DateTime TempDateTime = Conversions.ToDate(TempDate);

                if (string.CompareOrdinal(Strings.Format(TempDateTime, "yyyy-MM-dd"), "2012-01-01") > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static string ReturnRegKey_DateString(string RegKey)
        {
            try
            {
                string TempDate = ReturnDetailsFromRegKey(RegKey, "2");
                DateTime TempDateTime = Conversions.ToDate(TempDate);

                if (string.CompareOrdinal(Strings.Format(TempDateTime, "yyyy-MM-dd"), "2012-01-01") > 0)
                {
                    return TempDate;
                }
                else
                {
                    return "Error";
                }
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        public static string ReturnRegKey_Product(string RegKey)
        {
            try
            {
                string stProduct = ReturnDetailsFromRegKey(RegKey, "0");
                return stProduct;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        public static string ReturnRegKey_Version(string RegKey)
        {
            try
            {
                string stProdVersion = ReturnDetailsFromRegKey(RegKey, "1");
                return stProdVersion;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// Returns the machine value in FormatUniqueKey form, "Error" for a wrong-length key, or an
        /// exception message.
        /// </summary>
        public static string ReturnRegKey_UniqueKey(string RegKey)
        {
            try
            {
                string stUniqueKey = ReturnDetailsFromRegKey(RegKey, "4");
                return stUniqueKey;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// Computes, for the local machine, the same value that ReturnRegKey_UniqueKey extracts
        /// from a registration key, so the two can be compared. Any failure, such as WMI returning
        /// no processor ID, gives "Error".
        /// </summary>
        public static string ReturnUniqueKey()
        {
            try
            {
                string TempStr = GetKey();
                TempStr = Convert.ToString(Convert.ToInt64(TempStr, 16));
                TempStr = FormatUniqueKey(TempStr);

                return TempStr;
            }
            catch (Exception)
            {
                return "Error";
            }
        }
    }
}
