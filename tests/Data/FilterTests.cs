using System.Collections.Generic;
using System.Linq;
using Lanlavik.Data.AdvancedFilter;
using Lanlavik.Data.Expressions;
using Xunit;

namespace Backend.Tests.Data
{
    /// <summary>
    /// J18: advanced filters turned into the framework's expressions and applied to data.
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
            byName.Criterion = Criterion.Contain;
            byName.Value = "an";
            Filter byBalance = AdvancedFilterHelper.CreateFilter();
            byBalance.FilterFieldId = "balance";
            byBalance.Criterion = Criterion.GreaterThan;
            byBalance.Value = "100";
            var filters = new List<FilterElement>
            {
                new FilterElement { Filter = byName, Operator = Operator.And },
                new FilterElement { Filter = byBalance },
            };

            Expression expression = ExpressionHelper.BuildExpression(filters, fields);
            var customers = new[]
            {
                new Customer { Name = "Anne", Balance = 50m },
                new Customer { Name = "Daniel", Balance = 250m },
                new Customer { Name = "Bob", Balance = 900m },
            };

            Assert.Equal(new[] { "Daniel" }, ExpressionManager.Filter(customers, expression).Select(c => c.Name));
        }
    }
}
