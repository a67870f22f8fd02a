namespace Lanlavik.Data.Internal
{
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>Base on the Collection class that represents all Contract Violations</summary>
    [Serializable]
    public class BusinessViolationCollectionBase : Collection<BusinessViolation>
    {
        /// <summary>Field for <see cref="PropertyName"/>.</summary>
        private readonly string _propertyName;

        /// <summary>Reference a l'identifiant de l'entite ayant leve les erreurs</summary>
        private readonly EntityKey _entityRefKey;

        #region Constructors

        /// <summary>Initializes a new instance of the <see cref="T:BusinessViolationCollectionBase"/> class.</summary>
        public BusinessViolationCollectionBase()
        {
        }

        /// <summary>Initializes a new instance of the <see cref="T:BusinessViolationCollectionBase"/> class a partir d'une collection d'erreurs.
        ///     Use to build error with attach identifier of the entity concerned.</summary>
        /// <param name="entityRefKey">Identifiant de l'entite concernes</param>
        /// <remarks>derivation of the Framework class</remarks>
        public BusinessViolationCollectionBase(EntityKey entityRefKey)
        {
            // Violations added through this collection are stamped with this key, and the property
            // name stays null.
            this._entityRefKey = entityRefKey;
        }

        /// <summary>Initializes a new instance of the <see cref="BusinessViolationCollectionBase"/> class.</summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <remarks>derivation of the Framework class</remarks>
        public BusinessViolationCollectionBase(string propertyName)
        {
            // Violations added through this collection carry this property name, and their entity
            // key stays null.
            this._propertyName = propertyName;
        }

        #endregion

        #region Public Properties

        /// <summary>Gets the name of the property.</summary>
        /// <value>The name of the property.</value>
        public string PropertyName
        {
            get
            {
                return this._propertyName;
            }
        }

        #endregion

        #region Public Methods and Operators

        #region Methods

        /// <summary>Add a violation with only the identifier the kind of it error and the level ( Error, Warning, Information)</summary>
        /// <param name="errorKind">Identifiant de l'erreur.</param>
        /// <param name="level">Niveau de l'erreur.</param>
        /// <returns>The business violation.</returns>
        public BusinessViolation Add(int errorKind, BusinessViolationLevel level)
        {
            // All the shorter overloads end in the one- or many-id overloads with Application
            // resources. An empty message id means no message is resolved.
            return this.Add(errorKind, level, ResourceTypes.Application);
        }

        /// <summary>Add a violation with only the identifier the kind of it error and the level ( Error, Warning, Information )</summary>
        /// <param name="errorKind">Identifiant de l'erreur.</param>
        /// <param name="level">Niveau de l'erreur.</param>
        /// <param name="rt">The resource type.</param>
        /// <returns>The business violation.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public BusinessViolation Add(int errorKind, BusinessViolationLevel level, ResourceTypes rt)
        {
            return this.Add(errorKind, level, rt, string.Empty);
        }

        /// <summary>Add a violation from a violation identifier and its level( Error, Warning, Information ) and an message identifier.</summary>
        /// <param name="errorKind">Identifiant de l'erreur.</param>
        /// <param name="level">Niveau de l'erreur.</param>
        /// <param name="messageId">Identifiant de la ressource dans la langue du DataModel ou il est defini.</param>
        /// <returns>The business violation.</returns>
        public BusinessViolation Add(int errorKind, BusinessViolationLevel level, string messageId)
        {
            return this.Add(errorKind, level, ResourceTypes.Application, messageId);
        }

        /// <summary>Adds the specified error kind.</summary>
        /// <param name="errorKind">Identifiant de l'erreur.</param>
        /// <param name="level">Niveau de l'erreur.</param>
        /// <param name="rt">The resource type.</param>
        /// <param name="messageId">Identifiant de la ressource dans la langue du DataModel ou il est defini.</param>
        /// <returns>The business violation.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public BusinessViolation Add(int errorKind, BusinessViolationLevel level, ResourceTypes rt, string messageId)
        {
            // The null is passed as the params array itself, so Arguments is null and not an empty
            // array.
            return this.Add(errorKind, level, rt, messageId, null);
        }

        /// <summary>Add a violation a violation identifier and its level( Error, Warning, Information )
        ///     and the identifier of the message and the substitutions arguments of the message( parameters { 0 }
        ///     { 1 } ).Add a violation a violation identifier and its level( Error, Warning, Information ) and the identifier of
        ///     the message and the substitutions arguments of the message( parameters { 0 } { 1 } ).</summary>
        /// <param name="errorKind">Identifiant de l'erreur.</param>
        /// <param name="level">Niveau de l'erreur.</param>
        /// <param name="messageId">Identifiant de la ressource dans la langue du DataModel ou il est defini.</param>
        /// <param name="messageArgs">Arguments du message.</param>
        /// <returns>The business violation.</returns>
        public BusinessViolation Add(int errorKind, BusinessViolationLevel level, string messageId, params object[] messageArgs)
        {
            return this.Add(errorKind, level, ResourceTypes.Application, messageId, messageArgs);
        }

        /// <summary>Adds the specified error kind.</summary>
        /// <param name="errorKind">Identifiant de l'erreur.</param>
        /// <param name="level">Niveau de l'erreur.</param>
        /// <param name="rt">The resource type.</param>
        /// <param name="messageIds">Identifiant de la ressource dans la langue du DataModel ou il est defini.</param>
        /// <returns>The business violation</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public BusinessViolation Add(int errorKind, BusinessViolationLevel level, ResourceTypes rt, string[] messageIds)
        {
            return this.Add(errorKind, level, rt, messageIds, null);
        }

        /// <summary>Add a violation a violation identifier and its level( Error, Warning, Information ) and the identifier of
        ///     the message.</summary>
        /// <param name="errorKind">Identifiant de l'erreur.</param>
        /// <param name="level">Niveau de l'erreur.</param>
        /// <param name="messageIds">Identifiant de la ressource dans la langue du DataModel ou il est defini.</param>
        /// <returns>The business violation.</returns>
        public BusinessViolation Add(int errorKind, BusinessViolationLevel level, string[] messageIds)
        {
            // With a string[] argument and a null last argument, overload resolution picks the
            // messageArgs overload, so Arguments ends up null.
            return this.Add(errorKind, level, messageIds, null);
        }

        /// <summary>Add a violation a violation identifier and its level( Error, Warning, Information )
        ///     and the identifier of the message and the substitutions arguments
        ///     of the message( parameters { 0 } { 1 } ).</summary>
        /// <param name="errorKind">Identifiant de l'erreur.</param>
        /// <param name="level">Niveau de l'erreur.</param>
        /// <param name="rt">The resource type.</param>
        /// <param name="messageIds">Identifiant de la ressource dans la langue du DataModel ou il est defini.</param>
        /// <param name="messageArgs">Arguments du message.</param>
        /// <returns>The business violation</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public BusinessViolation Add(int errorKind, BusinessViolationLevel level, ResourceTypes rt, string[] messageIds, params object[] messageArgs)
        {
            // The violation is built before it is added, so its message is already resolved when
            // it enters the collection.
            BusinessViolation rv = new BusinessViolation(errorKind, messageIds, this._entityRefKey, this._propertyName, level, rt, messageArgs);
            this.Add(rv);
            return rv;
        }

        /// <summary>Add a violation a violation identifier and its level( Error, Warning, Information ) and the identifier of the message and the substitutions arguments of the message( parameters { 0 } { 1 } ).Add a
        ///     violation a violation identifier and its level( Error, Warning, Information ) and the identifier of the message and the substitutions arguments of the message( parameters { 0 } { 1 } ).</summary>
        /// <param name="errorKind">Identifiant de l'erreur.</param>
        /// <param name="level">Niveau de l'erreur.</param>
        /// <param name="messageIds">Identifiant de la ressource dans la langue du DataModel ou il est defini.</param>
        /// <param name="messageArgs">Arguments du message.</param>
        /// <returns>The business violation.</returns>
        public BusinessViolation Add(int errorKind, BusinessViolationLevel level, string[] messageIds, params object[] messageArgs)
        {
            return this.Add(errorKind, level, ResourceTypes.Application, messageIds, messageArgs);
        }

        /// <summary>Adds the specified error kind.</summary>
        /// <param name="errorKind">Identifiant de l'erreur.</param>
        /// <param name="level">Niveau de l'erreur.</param>
        /// <param name="rt">The resource type.</param>
        /// <param name="messageId">Identifiant de la ressource dans la langue du DataModel ou il est defini.</param>
        /// <param name="messageArgs">Arguments du message.</param>
        /// <returns>The business violation.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public BusinessViolation Add(int errorKind, BusinessViolationLevel level, ResourceTypes rt, string messageId, params object[] messageArgs)
        {
            BusinessViolation rv = new BusinessViolation(errorKind, messageId, this._entityRefKey, this._propertyName, level, rt, messageArgs);
            this.Add(rv);
            return rv;
        }

        /// <summary>Removes the specified script errror.</summary>
        /// <param name="item">The instance item.</param>
        /// <returns>Tells if the item is removed.</returns>
        public bool Remove(BusinessViolation item)
        {
            // This hides Collection.Remove but behaves the same.
            return base.Remove(item);
        }

        /// <summary>Clears this instance.</summary>
        public void Clear()
        {
            // This hides Collection.Clear but behaves the same.
            base.Clear();
        }

        /// <summary>Clears the items.</summary>
        protected override void ClearItems()
        {
            base.ClearItems();
        }

        /// <summary>Removes the item at the specified index .</summary>
        /// <param name="index">The zero-based index of the item to remove.</param>
        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
        }

        #endregion
        #endregion
    }
}
