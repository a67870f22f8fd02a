using System;
using System.ComponentModel;

namespace Lanlavik.Data
{
    /// <summary>
    /// Donne aux adaptateurs éditables la description de type de leur entité (<see cref="EditableTypeDescriptor"/>).
    /// </summary>
    public class EditableTypeDescriptionProvider : TypeDescriptionProvider
    {
        /// <summary>Retourne la description du type d'adaptateur.</summary>
        public override ICustomTypeDescriptor GetTypeDescriptor(Type objectType, object instance)
        {
            Type type = instance != null ? instance.GetType() : objectType;
            return new EditableTypeDescriptor(type);
        }
    }
}
