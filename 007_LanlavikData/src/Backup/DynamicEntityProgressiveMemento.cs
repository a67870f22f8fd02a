/*
 * Restores a DynamicEntity from its clone one property at a time, using the property list from its
 * DynamicViewTypeDescription. Properties that have a child type description are restored through
 * the child memento recorded under that property name. All other properties are copied straight
 * from the clone's Values.
 */
using System;
using System.Collections.Generic;

namespace Lanlavik.Data.Backup
{
    internal class DynamicEntityProgressiveMemento : EntityProgressiveMemento<DynamicEntity>
    {

        private DynamicEntityProgressiveMemento(DynamicEntityProgressiveMemento memento)
            : base(memento)
        {
        }
        public DynamicEntityProgressiveMemento(DynamicEntity originalObject, IMementoHost host, ProgressiveMemento childMemento)
            : base(originalObject, host, childMemento)
        {
        }

        /// <summary>
        /// The copy is made from this memento alone through the private copy constructor, so it
        /// starts with no children, and the given child mementos are not merged in.
        /// </summary>
        internal sealed override ProgressiveMemento CreateCopyForRestore(List<ProgressiveMemento> childMementos)
        {
            return new DynamicEntityProgressiveMemento(this);
        }

        /// <summary>
        /// Etape 2 : Restaure l'objet original qui a servi à générer le clone
        /// </summary>
        protected override void RestoreInternal()
        {
            DynamicEntity originalObject = (DynamicEntity)OriginalObject;
            DynamicEntity clonedObject = (DynamicEntity)ClonedObject;
            DynamicViewTypeDescription descrition = DynamicViewTypeDescription.GetTypeDescription(originalObject);
            Dictionary<String, ProgressiveMemento> mementosToRestore = GetMementoForRestore();
            foreach (String memberInfoName in descrition.PropertiesName)
            {
                if (descrition.ChildsTypeDescription.ContainsKey(memberInfoName))
                {
                    ProgressiveMemento memento;
                    // A child property with no entry in the restore map keeps its current value on
                    // the original.
                    if (mementosToRestore.TryGetValue(memberInfoName, out memento))
                    {
                        memento.Restore();
                        originalObject.Values[memberInfoName] = memento.OriginalObject;
                    }
                }
                else
                {
                    originalObject.Values[memberInfoName] = clonedObject.Values[memberInfoName];
                }
            }
        }
    }
}
