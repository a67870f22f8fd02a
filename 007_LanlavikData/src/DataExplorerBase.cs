using System;
using System.Data;
using System.Diagnostics.CodeAnalysis;
#if Framework4
#endif

namespace Lanlavik.Data
{
    /// <summary>
    /// Classe DataExplorerBase.
    /// </summary>
    /// <remarks>Permet d'explorer la data et trouver les nouvelle données</remarks>
    public class DataExplorerBase : IDataExplorer
    {
        /// <summary>
        /// Constructeur DataExplorerBase.
        /// </summary>
        public DataExplorerBase()
        {
        }

        /// <summary>
        /// Méthode NeedIteration.
        /// </summary>
        /// <remarks>Cherche une nouvelle série de données dans la source</remarks>
        protected virtual void NeedIteration(object sender, NeedIterationEventArgs e)
        {
        }
        /// <summary>
        /// Méthode GetData.
        /// </summary>
        /// <remarks>Cherche un nouvel élément dans la source de données</remarks>
        protected virtual void GetData(object sender, GetDataEventArgs e)
        {
        }

    /// <summary>
        /// Méthode GetDisplayFormat.
        /// </summary>
        /// <remarks>Récupère le format d'affichage de l'élément venant d'être récupéré.</remarks>
        protected virtual void GetDisplayFormat(object sender, GetDisplayFormatEventArgs e)
        {
        }

        void IDataExplorer.NeedIteration(object sender, NeedIterationEventArgs e)
        {
            NeedIteration(sender, e);
        }

        void IDataExplorer.GetData(object sender, GetDataEventArgs e)
        {
            GetData(sender, e);
        }
        void IDataExplorer.GetDisplayFormat(object sender, GetDisplayFormatEventArgs e)
        {
            GetDisplayFormat(sender, e);
        }
    }
    /// <summary>
    /// Classe ViewFromAttribute.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple=true)]
    public sealed class ViewFromAttribute : Attribute
    {
        /// <summary>
        /// Constructeur ViewFromAttribute.
        /// </summary>
        public ViewFromAttribute()
        {
        }
    }
    /// <summary>
    /// Classe DependOnAttribute.
    /// </summary>
    [Serializable]
    [AttributeUsage(AttributeTargets.Property, AllowMultiple=true)]
    public sealed class DependOnAttribute : Attribute
    {
        private readonly string _propertyName;
        /// <summary>
        /// Constructeur DependOnAttribute.
        /// </summary>
        public DependOnAttribute(string propertyName)
        {
            _propertyName = propertyName;
        }

        /// <summary>
        /// Propriété PropertyName.
        /// </summary>
        /// <value>Le nom de la propriété dont on dépend</value>
        /// <returns>le nom de la propriété</returns>
        public string PropertyName
        {
            get
            {
                return _propertyName;
            }
        }
    }
    /// <summary>
    /// Classe DependOnUICultureAttribute.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class DependOnUICultureAttribute : Attribute
    {
        /// <summary>
        /// Constructeur DependOnUICultureAttribute.
        /// </summary>
        public DependOnUICultureAttribute()
        {
        }
    }
    /// <summary>
    /// Classe ExternalReferenceAttribute.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple=true)]
    public sealed class ExternalReferenceAttribute : Attribute
    {
        /// <summary>
        /// Constructeur ExternalReferenceAttribute.
        /// </summary>
        public ExternalReferenceAttribute()
        {
        }
    }
}
