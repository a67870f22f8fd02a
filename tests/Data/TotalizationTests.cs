/*
 * Keeps running sums of Amount in a DataTotal, over all lines and per group, and checks them as
 * lines are added, changed, moved between groups and removed. Each DataTotal gets AddSum, then
 * InitTree with the grouping properties, then InitTotals with the lines or SetTotal with stored
 * counts and values. Changes are reported through Notify calls carrying old and new values. Totals
 * are read with GetCalculator, where an empty criteria array gives the grand total.
 */
using System.Collections.Generic;
using Lanlavik.Data.Totalization;
using Xunit;

namespace Backend.Tests.Data
{
    /// <summary>
    /// Running totals, general and per group, kept up to date as data is added, changed and removed.
    /// </summary>
    public class TotalizationTests
    {
        public class Line
        {
            public string Category { get; set; }
            public decimal Amount { get; set; }
        }

        [Fact]
        public void SumsFollowAddedModifiedAndRemovedLines()
        {
            var a1 = new Line { Category = "A", Amount = 10m };
            var a2 = new Line { Category = "A", Amount = 5m };
            var b1 = new Line { Category = "B", Amount = 7m };
            var changes = new List<TotalChangedEventArgs>();

            var total = new DataTotal();
            // Each change of a total raises TotalChanged, and the grand total's events carry null
            // criteria.
            total.TotalChanged += (sender, e) => changes.Add(e);
            total.AddSum("Amount");
            total.InitTree("Category");
            // Traced: A = 10 + 5 = 15, B = 7, and the grand total is 22.
            total.InitTotals(new[] { a1, a2, b1 });

            Assert.Equal(22m, total.GetCalculator("Amount", new object[0]).GetTotalValue());
            Assert.Equal(15m, total.GetCalculator("Amount", new object[] { "A" }).GetTotalValue());

            var b2 = new Line { Category = "B", Amount = 3m };
            total.NotifyDataAdded(b2);
            Assert.Equal(10m, total.GetCalculator("Amount", new object[] { "B" }).GetTotalValue());

            decimal old = a1.Amount;
            a1.Amount = 20m;
            // The old amount is captured before the assignment so that both values can be passed;
            // A goes from 15 to 25.
            total.NotifyDataModified(a1, "Amount", old, a1.Amount);
            Assert.Equal(25m, total.GetCalculator("Amount", new object[] { "A" }).GetTotalValue());

            // A line that changes group leaves the totals of the old group for those of the new one.
            a2.Category = "B";
            // a2's 5 leaves A, giving 25 − 5 = 20, and joins B, giving 10 + 5 = 15.
            total.NotifyDataModified(a2, "Category", "A", "B");
            Assert.Equal(20m, total.GetCalculator("Amount", new object[] { "A" }).GetTotalValue());
            Assert.Equal(15m, total.GetCalculator("Amount", new object[] { "B" }).GetTotalValue());

            // Removing b1 takes 7 from B, giving 15 − 7 = 8, and the grand total ends at 20 + 8 =
            // 28.
            total.NotifyDataRemoved(b1);
            Assert.Equal(8m, total.GetCalculator("Amount", new object[] { "B" }).GetTotalValue());
            Assert.Equal(28m, total.GetCalculator("Amount", new object[0]).GetTotalValue());
            Assert.Contains(changes, e => e.TotalName == "Amount" && e.Criterias == null && Equals(e.NewValue, 28m));
        }

        public class Sale
        {
            public string Region { get; set; }
            public string Product { get; set; }
            public decimal Amount { get; set; }
        }

        [Fact]
        public void GroupLinesTakeTheirTotalsFromTheirSubLines()
        {
            var moved = new Sale { Region = "South", Product = "Tea", Amount = 50m };
            var total = new DataTotal();
            total.AddSum("Amount");
            // Two levels: Region, then Product within each region.
            total.InitTree("Region", "Product");
            total.InitTotals(new[]
            {
                new Sale { Region = "North", Product = "Tea", Amount = 100m },
                new Sale { Region = "South", Product = "Tea", Amount = 200m },
                new Sale { Region = "South", Product = "Coffee", Amount = 80m },
                moved,
            });

            moved.Region = "North";
            // Traced: South goes from 200 + 80 + 50 to 280, North from 100 to 150, and the grand
            // total stays 430.
            total.NotifyDataModified(moved, "Region", "South", "North");
            Assert.Equal(280m, total.GetCalculator("Amount", new object[] { "South" }).GetTotalValue());
            Assert.Equal(150m, total.GetCalculator("Amount", new object[] { "North" }).GetTotalValue());
            Assert.Equal(430m, total.GetCalculator("Amount", new object[0]).GetTotalValue());

            // The only line of a group removed: the grand total keeps the other groups.
            var west = new Sale { Region = "West", Amount = 5m };
            var regions = new DataTotal();
            regions.AddSum("Amount");
            regions.InitTree("Region");
            regions.InitTotals(new[] { new Sale { Region = "East", Amount = 10m }, west });
            // West's only line is removed, so the grand total drops from 15 to East's 10.
            regions.NotifyDataRemoved(west);
            Assert.Equal(10m, regions.GetCalculator("Amount", new object[0]).GetTotalValue());
        }

        [Fact]
        public void CountsGivenWithTheTotalsFollowRemovedLines()
        {
            // Group "A" and the grand total both keep a count of 2: removing one line leaves one in each.
            var total = new DataTotal();
            total.AddSum("Amount");
            total.InitTree("Category");
            // SetTotal takes the total name, a count, a value and the group criteria; with no
            // criteria it sets the grand total.
            total.SetTotal("Amount", 2, 15m, "A");
            total.SetTotal("Amount", 2, 15m);

            // This line was never given to the totals, yet removing it subtracts 10 from both
            // stored values, leaving 15 − 10 = 5.
            total.NotifyDataRemoved(new Line { Category = "A", Amount = 10m });
            Assert.Equal(5m, total.GetCalculator("Amount", new object[] { "A" }).GetTotalValue());
            Assert.Equal(5m, total.GetCalculator("Amount", new object[0]).GetTotalValue());
        }
    }
}
