using System.Collections.Generic;
using Lanlavik.Data.Totalization;
using Xunit;

namespace Backend.Tests.Data
{
    /// <summary>
    /// J19: running totals, general and per group, kept up to date as data is added, changed and removed.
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
            total.TotalChanged += (sender, e) => changes.Add(e);
            total.AddSum("Amount");
            total.InitTree("Category");
            total.InitTotals(new[] { a1, a2, b1 });

            Assert.Equal(22m, total.GetCalculator("Amount", new object[0]).GetTotalValue());
            Assert.Equal(15m, total.GetCalculator("Amount", new object[] { "A" }).GetTotalValue());

            var b2 = new Line { Category = "B", Amount = 3m };
            total.NotifyDataAdded(b2);
            Assert.Equal(10m, total.GetCalculator("Amount", new object[] { "B" }).GetTotalValue());

            decimal old = a1.Amount;
            a1.Amount = 20m;
            total.NotifyDataModified(a1, "Amount", old, a1.Amount);
            Assert.Equal(25m, total.GetCalculator("Amount", new object[] { "A" }).GetTotalValue());

            // A line that changes group leaves the totals of the old group for those of the new one.
            a2.Category = "B";
            total.NotifyDataModified(a2, "Category", "A", "B");
            Assert.Equal(20m, total.GetCalculator("Amount", new object[] { "A" }).GetTotalValue());
            Assert.Equal(15m, total.GetCalculator("Amount", new object[] { "B" }).GetTotalValue());

            total.NotifyDataRemoved(b1);
            Assert.Equal(8m, total.GetCalculator("Amount", new object[] { "B" }).GetTotalValue());
            Assert.Equal(28m, total.GetCalculator("Amount", new object[0]).GetTotalValue());
            Assert.Contains(changes, e => e.TotalName == "Amount" && e.Criterias == null && Equals(e.NewValue, 28m));
        }
    }
}
