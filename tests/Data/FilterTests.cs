/*
 * Turns two advanced filters joined by And into an Expression and applies it to customers. Each
 * FilterField maps a field id to a property path and type. Each Filter names its field by
 * FilterFieldId and adds a criterion and a text value.
 */
using System.Collections.Generic;
using System.Linq;
using Lanlavik.Data.AdvancedFilter;
using Lanlavik.Data.Expressions;
using Xunit;

namespace Backend.Tests.Data
{
    /// <summary>
    /// Advanced filters turned into the framework's expressions and applied to data.
    /// </summary>
    public class FilterTests
    {
        public class Customer
        {
            public string Name { get; set; }
            public decimal Balance { get; set; }
        }

        [Fact]
        public void FiltersJoinedByAndKeepOnlyTheMatchingItems()
        {
            var fields = new List<FilterField>
            {
                new FilterField { Id = "name", Path = "Name", FieldType = FieldType.String },
                new FilterField { Id = "balance", Path = "Balance", FieldType = FieldType.Decimal },
            };
            Filter byName = AdvancedFilterHelper.CreateFilter();
            byName.FilterFieldId = "name";
            byName.Criterion = Criterion.StartWith;
            byName.Value = "Da";
            Filter byBalance = AdvancedFilterHelper.CreateFilter();
            byBalance.FilterFieldId = "balance";
            byBalance.Criterion = Criterion.GreaterThan;
            byBalance.Value = "100";
            // The Operator on an element joins it to the next one, so the last element has none.
            var filters = new List<FilterElement>
            {
                new FilterElement { Filter = byName, Operator = Operator.And },
                new FilterElement { Filter = byBalance },
            };

            // Traced: Anne fails StartWith Da. The RTF name's plain text is Daniel, and its
            // balance 250 is above 100. Bob fails on the name despite 900, so only the balance 250
            // remains.
            Expression expression = ExpressionHelper.BuildExpression(filters, fields);
            var customers = new[]
            {
                new Customer { Name = "Anne", Balance = 50m },
                new Customer { Name = @"{\rtf1\ansi\deff0{\fonttbl{\f0 Arial;}}\f0\fs20 D\b an\b0 iel\par}", Balance = 250m },
                new Customer { Name = "Bob", Balance = 900m },
            };

            // A text field may hold RTF: its plain text is what the filter compares.
            Assert.Equal(new[] { 250m }, ExpressionManager.Filter(customers, expression).Select(c => c.Balance));
        }
    }
}
