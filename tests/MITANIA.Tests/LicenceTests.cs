/*
 * Checks registration and licence bookkeeping on a fresh database. The copy is reported
 * unregistered, and an offline activation key made for another machine is refused with nothing
 * written. A generated product key ends up in LocalUser, and the print counter of an unregistered
 * copy goes up by one.
 */
using System;
using DalnoTia.Utilities;
using MITANIA.FrontEnd.DataAccess;
using MITANIA.FrontEnd.Model;
using MITANIA.FrontEnd.ViewModel;
using ObviRel;
using Xunit;

namespace MITANIA.Tests
{
    public class LicenceTests : TestDatabase
    {
        [Fact]
        public void FreshDatabaseIsNotRegistered()
        {
            Assert.Equal("Not Registered", RegisterFunctions.SelectVersions());
        }

        [Fact]
        public void ActivationKeyNotMatchingThisMachineIsRefusedAndNothingSaved()
        {
            RegisterFunctions funs = new RegisterFunctions { Name = "N", CompanyName = "C", Contact = "1", ProdKey = "P", RegistrationType = "Offline" };
            // Twenty zeros followed by a machine tag that is not this one's, so the key cannot
            // match.
            funs.ActKey = "00000000000000000000" + "OTHERPC";
            // The refusal's message box needs a display, which Mono has not.
            Assert.IsType<TypeInitializationException>(Record.Exception(() => funs.RegisterOfflineApplication.Execute(null)));
            // Checked after the failed command, proving the refusal stops before any Registration
            // row is written.
            Assert.Equal(0L, ConnectionHelper.ExecuteDataTable("select count(*) from Registration").Rows[0][0]);
            Assert.False(UtilityFunctions.CheckRegisteredOrNot());
        }

        [Fact]
        public void GeneratedProductKeyIsStoredInLocalUser()
        {
            // The steps of RegisterFunctions.onGenerateProductKey, whose window parameter keeps it off Mono.
            string prodKey = ModTimepaq.ReturnProdKey("LORVOTO", "ELITE");
            Registration.CreateProductKey(prodKey);
            UtilityFunctions.UpdateClientValues(6, prodKey);
            UtilityFunctions.UpdateClientValues(9, "YES");
            Assert.Equal(prodKey, ConnectionHelper.ExecuteDataTable("select productKey from LocalUser").Rows[0][0]);
            Assert.Equal("YES", UtilityFunctions.GetClientValues(9));
        }

        [Fact]
        public void PrintCounterCountsUpOnAnUnregisteredCopy()
        {
            Assert.False(UtilityFunctions.CheckRegisteredOrNot());
            // As DataEntryViewModel does after each card printed: the third '-' field goes up by one.
            string lkValue = UtilityFunctions.GetPrintCount();
            string count = lkValue.Split('-')[2];
            // With a third field of 4, the value is written back with 5 there, and the assertion
            // below reads 5.
            UtilityFunctions.UpdatePrintCount(lkValue.Replace(count, (int.Parse(count) + 1).ToString()));
            Assert.Equal(int.Parse(count) + 1, int.Parse(UtilityFunctions.GetPrintCount().Split('-')[2]));
        }
    }
}
