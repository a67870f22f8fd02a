using Lanlavik.Data;
using Xunit;

namespace Backend.Tests.Data
{
    /// <summary>
    /// J17: an editable adapter over an entity, whose edits are undone by CancelEdit and kept by EndEdit.
    /// </summary>
    public class EditableObjectTests
    {
        public class Person
        {
            public string Name { get; set; }
            public int Age { get; set; }
        }

        public class PersonView : EditableAdapterBase<Person>
        {
            public string Name
            {
                get { return (string)ReadUncommitted("Name"); }
                set { WriteUncommitted("Name", value); }
            }

            public int Age
            {
                get { return (int)ReadUncommitted("Age"); }
                set { WriteUncommitted("Age", value); }
            }
        }

        [Fact]
        public void CancelEditRestoresTheValuesAndEndEditKeepsThem()
        {
            var view = new PersonView();
            view.BeginEdit();
            view.Name = "Ana";
            view.Age = 30;
            view.EndEdit();

            view.BeginEdit();
            view.Name = "Bob";
            view.Age = 41;
            view.CancelEdit();
            Assert.Equal("Ana", view.Name);
            Assert.Equal(30, view.Age);
            Assert.Equal("Ana", view.Entity.Name);

            view.BeginEdit();
            view.Age = 31;
            view.EndEdit();
            Assert.Equal(31, view.Entity.Age);
        }
    }
}
