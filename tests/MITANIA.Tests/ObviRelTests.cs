/*
 * Tests for the ObviRel helpers. A product key is built from a product and a version, and its
 * readers must give both back. A CD key made from it must keep the product, and a registration key
 * made from that must carry a new version and the current unique key. A setting in
 * ObviRel.dll.config is written, read back and restored. The log and the password encoding are
 * checked by round trips.
 */
using System;
using System.IO;
using ObviRel;
using Xunit;

namespace MITANIA.Tests
{
    public class ObviRelTests
    {
        [Fact]
        public void KeysMadeForAProductAndVersionReadBackToThem()
        {
            string prodKey = ModTimepaq.ReturnProdKey("EXCELID", "ELITE");
            Assert.Equal("EXCELID", ModTimepaq.ReturnProductKey_Product(prodKey));
            Assert.Equal("ELITE", ModTimepaq.ReturnProductKey_Version(prodKey));
            Assert.True(ModTimepaq.ReturnProductKey_ValidOrNot(prodKey));

            // The CD key is made from the product key, so only the product is checked here and not
            // the version.
            string cdKey = ModTimepaq.returnCDKey(prodKey);
            Assert.Equal("EXCELID", ModTimepaq.ReturnCDKey_Product(cdKey));
            string regKey = ModTimepaq.ReturnRegKey(cdKey, "PROFESSIONAL");
            Assert.Equal("PROFESSIONAL", ModTimepaq.ReturnRegKey_Version(regKey));
            // The registration key holds whatever ReturnUniqueKey returns now, so the test
            // compares it with a fresh call and not with a fixed value.
            Assert.Equal(ModTimepaq.ReturnUniqueKey(), ModTimepaq.ReturnRegKey_UniqueKey(regKey));
        }

        [Fact]
        public void UnknownProductGivesError()
        {
            // A product the key builder does not know gives back the literal text "Error"; it does
            // not throw.
            Assert.Equal("Error", ModTimepaq.ReturnProdKey("UNKNOWN", "ELITE"));
        }

        [Fact]
        public void SettingIsSavedAndReadBack()
        {
            string path = "/configuration/applicationSettings/ObviRel.My.MySettings/setting/value";
            // The setting starts out equal to GblConnectionString, which proves the read works
            // before the test overwrites it.
            Assert.Equal(GlobalVariablesFunctions.GblConnectionString, GlobalVariablesFunctions.ReturnValueFromXMLNode("ObviRel.dll.config", path));
            // SaveXMLNode reports success with the string "TRUE".
            Assert.Equal("TRUE", GlobalVariablesFunctions.SaveXMLNode("ObviRel.dll.config", path, "Data Source=localhost;Initial Catalog=Test"));
            Assert.Equal("Data Source=localhost;Initial Catalog=Test", GlobalVariablesFunctions.ReturnValueFromXMLNode("ObviRel.dll.config", path));
            // Puts the first value back so later runs start from the same setting; the result of
            // this call is not checked.
            GlobalVariablesFunctions.SaveXMLNode("ObviRel.dll.config", path, GlobalVariablesFunctions.GblConnectionString.ToString());
        }

        [Fact]
        public void LogFileGetsItsLine()
        {
            string line = "ObviRel test " + Guid.NewGuid().ToString("N");
            GlobalVariablesFunctions.WriteToLogFile(line);
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LogFiles");
            // There is one log file for each day, named with the current date in dd-MMM-yyyy form,
            // in a LogFiles folder beside the test binaries.
            string file = Path.Combine(folder, "Template Management " + DateTime.Now.ToString("dd-MMM-yyyy") + ".txt");
            Assert.Contains(line + " - ", File.ReadAllText(file));

            // A log file that is held open elsewhere: the line is lost, the call comes back.
            using (new FileStream(file, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                GlobalVariablesFunctions.WriteToLogFile(line + " locked");
            // The blocking stream is disposed before this read, so ReadAllText can open the file
            // again.
            Assert.DoesNotContain(line + " locked", File.ReadAllText(file));
        }

        [Fact]
        public void EncodedPasswordDecodesToItself()
        {
            Assert.Equal("Secret9", GlobalVariablesFunctions.DencryptPassword(GlobalVariablesFunctions.EncryptPassword("Secret9")));
        }
    }
}
