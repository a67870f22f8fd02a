using System;

namespace Lanlavik.Diagnostics.Performance
{
    /// <summary>
    /// Description de <see cref="ObservableStartPointAttribute"/>.
    /// 
    /// Permet de définir un attribut de point d'entrée pour la surveillance de performance
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ObservableStartPointAttribute : Attribute
    {
        /// <summary>
        /// Constructeur
        /// </summary>
        public ObservableStartPointAttribute()
        {
        }
    }
}
