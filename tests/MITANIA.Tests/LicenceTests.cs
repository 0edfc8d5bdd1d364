using DalnoTia.Utilities;
using Xunit;

namespace MITANIA.Tests
{
    public class LicenceTests : TestDatabase
    {
        [Fact]
        public void PrintCounterCountsUpOnAnUnregisteredCopy()
        {
            Assert.False(UtilityFunctions.CheckRegisteredOrNot());
            // As DataEntryViewModel does after each card printed: the third '-' field goes up by one.
            string lkValue = UtilityFunctions.GetPrintCount();
            string count = lkValue.Split('-')[2];
            UtilityFunctions.UpdatePrintCount(lkValue.Replace(count, (int.Parse(count) + 1).ToString()));
            Assert.Equal(int.Parse(count) + 1, int.Parse(UtilityFunctions.GetPrintCount().Split('-')[2]));
        }
    }
}
