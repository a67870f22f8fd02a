/*
 * Tests editable adapters over an entity. PersonView keeps Name and Age in uncommitted values, and
 * BeginEdit, EndEdit and CancelEdit decide whether edits reach view.Entity. PersonFactory makes
 * the protected GetAdapterType lookup public and supplies no default adapter type. The last test
 * streams a DynamicEntity as a row of the columns its type description declares and reads it back
 * through a DataContainerReader.
 */
using System;
using System.Data;
using System.IO;
using Lanlavik.Data;
using Xunit;

namespace Backend.Tests.Data
{
    /// <summary>
    /// An editable adapter over an entity, whose edits are undone by CancelEdit and kept by EndEdit.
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

        public class PersonFactory : EditableAdapterFactory
        {
            public Type AdapterTypeOf(Type entityType)
            {
                return GetAdapterType(entityType);
            }

            protected override Type GetDefaultAdapterType(Type wrappedObjectType)
            {
                // Returns null for every wrapped type, so only registered types and types added by
                // the handler give an adapter.
                return null;
            }
        }

        [Fact]
        public void AnAdapterTypeRegisteredOnANewFactoryIsTheOneItGivesBesideTheTypesItsHandlerAdds()
        {
            var factory = new PersonFactory();
            // The handler maps string to PersonView, a pair that no registration provides.
            factory.NeedAdapterTypes += (sender, e) => e.AdaptedAdapterPairTypes.Add(typeof(string), typeof(PersonView));
            factory.RegisterAdapterType(typeof(PersonView));
            // Registering PersonView alone makes it the adapter for Person, its base class's type
            // argument.
            Assert.Equal(typeof(PersonView), factory.AdapterTypeOf(typeof(Person)));
            Assert.Equal(typeof(PersonView), factory.AdapterTypeOf(typeof(string)));
        }

        [Fact]
        public void CancelEditRestoresTheValuesAndEndEditKeepsThem()
        {
            var view = new PersonView();
            view.BeginEdit();
            view.Name = "Ana";
            view.Age = 30;
            // EndEdit commits "Ana" and 30.
            view.EndEdit();

            view.BeginEdit();
            view.Name = "Bob";
            view.Age = 41;
            // CancelEdit drops "Bob" and 41; the view reads the committed values again, and the
            // entity's name was never changed.
            view.CancelEdit();
            Assert.Equal("Ana", view.Name);
            Assert.Equal(30, view.Age);
            Assert.Equal("Ana", view.Entity.Name);

            view.BeginEdit();
            view.Age = 31;
            view.EndEdit();
            // Only after EndEdit does the entity hold the new age, 31.
            Assert.Equal(31, view.Entity.Age);
        }

        [Fact]
        public void DynamicEntitiesAreStreamedAsRowsOfTheirDescribedColumns()
        {
            var columns = new ColumnDescriptionCollection("Contact");
            columns.Add(new ColumnDescription("Name", ColumnType.String));
            columns.Add(new ColumnDescription("Age", ColumnType.Integer));
            // Builds the type description for "Contact" from the columns before an entity of that
            // name is created and streamed.
            DynamicViewTypeDescription.GetOrCreateTypeDescription(columns);
            var contact = new DynamicEntity("Contact");
            contact.SetValue("Name", "Ana");
            contact.SetValue("Age", 30);

            using (Stream stream = DynamicViewTypeDescription.CreateStream(contact))
            using (IDataReader reader = new DataContainerReader(stream))
            {
                Assert.True(reader.Read());
                Assert.Equal("Ana", reader.GetString(reader.GetOrdinal("Name")));
                Assert.Equal(30, reader.GetInt32(reader.GetOrdinal("Age")));
                // Ordinal 1 is Age, because the columns keep the order they were added in;
                // ColumnType.Integer reads back as int.
                Assert.Equal(typeof(int), reader.GetFieldType(1));
                // One entity gives a single row, so a second Read returns false.
                Assert.False(reader.Read());
            }
        }
    }
}
