using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using System.Text;
using Lanlavik.Data.Internal;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;

namespace Lanlavik.Data
{
    /// <summary>
    /// Object that contains Achain context and business violations.
    /// </summary>
    [Serializable]
    [DataContract]
    public class BusinessResult : IBusinessViolationProvider
    {
        #region Properties

        /// <summary>
        /// Violations on the Business Result.
        /// </summary>
        private Internal.RuleViolationCollection _violations;

        /// <summary>
        ///   Indicates if the business result is valid or not.
        /// </summary>
        /// <value> True or false. </value>
        public bool IsSuccess
        {
            get
            {
                // Success only looks at Error level, so a result holding warnings alone still
                // counts as successful.
                return !this.HasViolations(BusinessViolationLevel.Error);
            }
        }

        /// <summary>
        /// Created on first read by the EntitiesRef getter; the private fields that check for null
        /// use this to skip work when nothing was ever attached.
        /// </summary>
        private Lanlavik.Data.Internal.EntityRefCollection _entitiesRef;
        /// <summary>
        /// Gives the entities that have violations.
        /// </summary>
        [DataMember]
        public Lanlavik.Data.Internal.EntityRefCollection EntitiesRef
        {
            get
            {
                if (this._entitiesRef == null)
                {
                    this._entitiesRef = new Lanlavik.Data.Internal.EntityRefCollection();
                }
                return this._entitiesRef;
            }
        }

        /// <summary>
        /// Indicates whether this instance has violations.
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if this instance has violations; otherwise, <c>false</c>.
        /// </returns>
        public bool HasViolations()
        {
            // BusinessErrorKinds.Empty is passed on to AllViolations as the error-kind argument
            // for "every violation", so this answers for all kinds and all levels.
            return this.HasViolations(BusinessErrorKinds.Empty);
        }

        /// <summary>
        /// Indicates whether this instance has violations.
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if this instance has violations; otherwise, <c>false</c>.
        /// </returns>
        public bool HasViolations(int violationId)
        {
            // Relies on AllViolations returning null when nothing matches; if it returned an empty
            // collection instead, this would always be true.
            return this.AllViolations(violationId) != null;
        }

        /// <summary>
        /// Indicates whether this instance has violations.
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if this instance has violations; otherwise, <c>false</c>.
        /// </returns>
        public bool HasViolations(BusinessViolationLevel validationLevel)
        {
            BusinessViolationCollection allViolations = this.AllViolations();
            // A null collection means no violations at all, so no level can match.
            if (allViolations == null) return false;
            return allViolations.Any(item => item.Level == validationLevel);
        }

        /// <summary>
        /// Gives the properties that have violations.
        /// </summary>
        /// <remarks>Needed for backward compatibility with Edition</remarks>
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
        [DataMember]
        public Internal.RuleViolationCollection Violations
        {
            get
            {
                // Lazily created so the getter never returns null; the setter can still store
                // null, which the next read replaces with a new empty collection.
                if (this._violations == null)
                {
                    this._violations = new Internal.RuleViolationCollection();
                }
                return this._violations;
            }
            set
            {
                this._violations = value;
            }
        }

        /// <summary>
        /// Implémentation explicite de l'interface IBusinessViolationProvider.
        /// </summary>
        Internal.BusinessViolationCollectionBase IBusinessViolationProvider.Violations
        {
            get
            {
                return this.Violations;
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Add an Error <see cref="BusinessViolation"/> to this BusinessResult.
        /// </summary>
        /// <typeparam name="TPropertyType">Property type of the field path</typeparam>
        /// <param name="path">Path to the field who have the violation. For list use LIST[index]</param>
        /// <param name="errorKind">Kind of Error</param>
        /// <param name="messageId">Unique Id of Message (variant of the message will be translated by Proxy or csv.properties)</param>
        /// <param name="messageArgs">Arguments for String.Format with culture invariant.</param>
        /// <returns>A violation</returns>
        public Internal.BusinessViolation AddError<TPropertyType>(Expression<Func<TPropertyType>> path, int errorKind, string messageId, params object[] messageArgs)
        {
            // Same as the overload below with the resource type fixed to Application.
            return AddViolation(path, errorKind, BusinessViolationLevel.Error, Internal.ResourceTypes.Application, messageId, messageArgs);
        }

        /// <summary>
        /// Add an Error <see cref="BusinessViolation"/> to this BusinessResult.
        /// </summary>
        /// <typeparam name="TPropertyType">Property type of the field path</typeparam>
        /// <param name="path">Path to the field who have the violation. For list use LIST[index]</param>
        /// <param name="errorKind">Kind of Error</param>
        /// <param name="rt">The <see cref="ResourceTypes"/> to be used of message</param>
        /// <param name="messageId">Unique Id of Message (variant of the message will be translated by Proxy or csv.properties)</param>
        /// <param name="messageArgs">Arguments for String.Format with culture invariant.</param>
        /// <returns>A violation</returns>
        public Internal.BusinessViolation AddError<TPropertyType>(Expression<Func<TPropertyType>> path, int errorKind, Internal.ResourceTypes rt, string messageId, params object[] messageArgs)
        {
            return this.AddViolation(path, errorKind, BusinessViolationLevel.Error, rt, messageId, messageArgs);
        }

        /// <summary>
        /// Add an Error <see cref="BusinessViolation"/> to this BusinessResult.
        /// </summary>
        /// <param name="errorKind">Kind of Error</param>
        /// <param name="messageId">Unique Id of Message (variant of the message will be translated by Proxy or csv.properties)</param>
        /// <param name="messageArgs">Arguments for String.Format with culture invariant.</param>
        public Internal.BusinessViolation AddError(int errorKind, string messageId, params object[] messageArgs)
        {
            // Passing this makes the violation land on the result's own Violations list rather
            // than on an entity or property.
            return AddViolation(this, errorKind, BusinessViolationLevel.Error, Lanlavik.Data.Internal.ResourceTypes.Application, messageId, messageArgs);
        }

        /// <summary>
        /// Add an Error <see cref="BusinessViolation"/> to this BusinessResult.
        /// </summary>
        /// <param name="errorKind">Kind of Error</param>
        /// <param name="rt">The <see cref="ResourceTypes"/> to be used of message</param>
        /// <param name="messageId">Unique Id of Message (variant of the message will be translated by Proxy or csv.properties)</param>
        /// <param name="messageArgs">Arguments for String.Format with culture invariant.</param>
        public Internal.BusinessViolation AddError(int errorKind, Internal.ResourceTypes rt, string messageId, params object[] messageArgs)
        {
            return AddViolation(this, errorKind, BusinessViolationLevel.Error, rt, messageId, messageArgs);
        }

        /// <summary>
        /// Add an Warning <see cref="BusinessViolation"/> to this BusinessResult.
        /// </summary>
        /// <typeparam name="TPropertyType">Property type of the field path</typeparam>
        /// <param name="path">Path to the field who have the violation</param>
        /// <param name="errorKind">Kind of Error</param>
        /// <param name="messageId">Unique Id of Message (variant of the message will be translated by Proxy or csv.properties)</param>
        /// <param name="messageArgs">Arguments for String.Format with culture invariant.</param>
        /// <returns>A violation</returns>
        public Internal.BusinessViolation AddWarning<TPropertyType>(Expression<Func<TPropertyType>> path, int errorKind, string messageId, params object[] messageArgs)
        {
            return AddViolation(path, errorKind, BusinessViolationLevel.Warning, Lanlavik.Data.Internal.ResourceTypes.Application, messageId, messageArgs);
        }

        /// <summary>
        /// Add an Warning <see cref="BusinessViolation"/> to this BusinessResult.
        /// </summary>
        /// <typeparam name="TPropertyType">Property type of the field path</typeparam>
        /// <param name="path">Path to the field who have the violation</param>
        /// <param name="errorKind">Kind of Error</param>
        /// <param name="rt">The <see cref="ResourceTypes"/> to be used of message</param>
        /// <param name="messageId">Unique Id of Message (variant of the message will be translated by Proxy or csv.properties)</param>
        /// <param name="messageArgs">Arguments for String.Format with culture invariant.</param>
        /// <returns>A violation</returns>
        public Internal.BusinessViolation AddWarning<TPropertyType>(Expression<Func<TPropertyType>> path, int errorKind, Internal.ResourceTypes rt, string messageId, params object[] messageArgs)
        {
            return AddViolation(path, errorKind, BusinessViolationLevel.Warning, rt, messageId, messageArgs);
        }

        /// <summary>
        /// Add an Warning <see cref="BusinessViolation"/> to this BusinessResult.
        /// </summary>
        /// <param name="errorKind">Kind of Error</param>
        /// <param name="messageId">Unique Id of Message (variant of the message will be translated by Proxy or csv.properties)</param>
        /// <param name="messageArgs">Arguments for String.Format with culture invariant.</param>
        public Internal.BusinessViolation AddWarning(int errorKind, string messageId, params object[] messageArgs)
        {
            return AddViolation(this, errorKind, BusinessViolationLevel.Warning, Lanlavik.Data.Internal.ResourceTypes.Application, messageId, messageArgs);
        }

        /// <summary>
        /// Add an Warning <see cref="BusinessViolation"/> to this BusinessResult.
        /// </summary>
        /// <param name="errorKind">Kind of Error</param>
        /// <param name="rt">The <see cref="ResourceTypes"/> to be used of message</param>
        /// <param name="messageId">Unique Id of Message (variant of the message will be translated by Proxy or csv.properties)</param>
        /// <param name="messageArgs">Arguments for String.Format with culture invariant.</param>
        public Internal.BusinessViolation AddWarning(int errorKind, Internal.ResourceTypes rt, string messageId, params object[] messageArgs)
        {
            return AddViolation(this, errorKind, BusinessViolationLevel.Warning, rt, messageId, messageArgs);
        }

        /// <summary>
        /// Ajoute une <see cref="BusinessViolation"/> à une propriété au BusinessResult.
        /// </summary>
        /// <remarks>
        /// Le comportement et l'emploi de cette méthode sont différents sur un <see cref="BusinessResult"/> et sur
        /// un résultat métier <see cref="BusinessCommand"/>. Il faut donc bien faire attention si l'on implémente la logique
        /// métier par le biais d'une commande métier (<see cref="BusinessCommand"/>) ou la portée d'un seul entité
        /// (<see cref="SingleEntityCommand"/> ou <see cref="SimpleCommand"/>).
        /// <para>
        /// De même, au niveau de la structure des données, il faut bien tenir compte du fait que
        /// <paramref name="path"/> doit obligatoirement pointer sur un propriété d'une entité métier.
        /// <para>
        /// Concrètement, au niveau d'un <see cref="BusinessResult"/>, <paramref name="path"/> doit pointer sur une propriété
        /// d'une classe qui dérivé de <see cref="EntityBase"/>. Si ce n'est pas le cas, l'exception <typeparamref name="NotSupportedException"/>
        /// sera levée.
        /// </para>
        /// <para>
        /// Au niveau d'un résultat méthe <see cref="BusinessCommand"/>, <paramref name="path"/> doit pointer sur une propriété
        /// du résultat métier ou être une collection d'entité métier.
        /// </para>
        /// <para>
        /// La portée d'un résultat métier <see cref="BusinessCommand"/> étant plus large, il n'y a pas de restriction sur son
        /// utilisation.
        /// </para>
        /// <para>
        /// Concernant la portée unique d'une entité qui peut être définie à l'aide d'un <see cref="SingleEntityCommand"/>
        /// ou d'une <see cref="SimpleCommand"/>, <paramref name="path"/> doit obligatoirement avoir une racine du type
        /// <see cref="viewPoint.EditFramework.EditBag"/>.
        /// </para>
        /// </remarks>
        /// <typeparam name="TPropertyType">Property type of the field path</typeparam>
        /// <param name="path">Path to the field who have the violation</param>
        /// <param name="errorKind">Kind of Error</param>
        /// <param name="violationLevel">Level of Error</param>
        /// <param name="rt">The <see cref="ResourceTypes"/> to be used of message</param>
        /// <param name="messageId">Unique Id of Message (variant of the message will be translated by Proxy or csv.properties)</param>
        /// <param name="messageArgs">Arguments for String.Format with culture invariant.</param>
        /// <returns>A violation</returns>
        private Internal.BusinessViolation AddViolation<TPropertyType>(Expression<Func<TPropertyType>> path, int errorKind, BusinessViolationLevel violationLevel, Internal.ResourceTypes rt, string messageId, params object[] messageArgs)
        {
            int l = 0;
            // The counter starts at zero because GetPathOf uses it to know how deep it is; the
            // cast throws if the resolved node is not a violation provider, and a null node makes
            // the Add below fail.
            IBusinessViolationProvider businessViolationProvider = (IBusinessViolationProvider)GetPathOf(this, path, ref l);
            return AddViolation(businessViolationProvider, errorKind, violationLevel, rt, messageId, messageArgs);
        }

        /// <summary>
        /// Ajoute une <see cref="BusinessViolation"/> à une propriété au BusinessResult.
        /// </summary>
        private Internal.BusinessViolation AddViolation(IBusinessViolationProvider businessViolationProvider, int errorKind, BusinessViolationLevel violationLevel, Internal.ResourceTypes rt, string messageId, params object[] messageArgs)
        {
            return businessViolationProvider.Violations.Add(errorKind, violationLevel, rt, messageId, messageArgs);
        }

        /// <summary>
        /// Must support: this
        /// </summary>
        /// <returns></returns>
        private static object GetValueOf(Expression expression)
        {
            // Evaluates the expression by reflection instead of compiling it, so only lambda,
            // convert, indexer call, constant and member access nodes are understood.
            switch (expression.NodeType)
            {
                case ExpressionType.Lambda:
                    return GetValueOf(((LambdaExpression)expression).Body);
                case ExpressionType.Convert:
                    return GetValueOf(((UnaryExpression)expression).Operand);
                case ExpressionType.Call:
                    MethodCallExpression methodCallExpression = (MethodCallExpression)expression;
                    // Read before the method name is checked, so a call with no arguments fails
                    // here with an index error rather than with the NotImplementedException below.
                    Expression e = methodCallExpression.Arguments[0];
                    switch (methodCallExpression.Method.Name)
                    {
                        case "get_Item":
                            // The index must be a constant or a captured variable so it can be
                            // read without running arbitrary code.
                            if (e.NodeType != ExpressionType.Constant && e.NodeType != ExpressionType.MemberAccess)
                            {
                                throw new NotSupportedException(String.Format(System.Globalization.CultureInfo.CurrentCulture, "Les paramètres des [] doivent être des constantes ou des membres d'accès mais pas un {0}",
                                    e.NodeType));
                            }
                            // The index is unboxed to int, so an indexer keyed by another type
                            // fails with an InvalidCastException.
                            int index = (int)GetValueOf(e);
                            object instance = GetValueOf(((MethodCallExpression)expression).Object);
                            System.Collections.IList list = (System.Collections.IList)instance;
                            return list[index];
                    }
                    throw new NotImplementedException(methodCallExpression.Method.Name + " ne peut pas être appelé dans une expression de BR, seul maList[] ou OnElement peuvent être utilisé");

                case ExpressionType.Constant:
                    return ((ConstantExpression)expression).Value;
                case ExpressionType.MemberAccess:
                    MemberExpression memberExpression = ((MemberExpression)expression);
                    object localisedInstance = GetValueOf(memberExpression.Expression);
                    string memberName = memberExpression.Member.Name;
                    // Only public instance fields and properties are found, because GetField and
                    // GetProperty with a name alone search public members; a private member falls
                    // through to the exception.
                    FieldInfo field = localisedInstance.GetType().GetField(memberName);
                    if (field != null)
                    {
                        return field.GetValue(localisedInstance);
                    }
                    PropertyInfo property = localisedInstance.GetType().GetProperty(memberName);
                    if (property != null)
                    {
                        return property.GetValue(localisedInstance, null);
                    }
                    throw new NotImplementedException("Access à un membre qui n'est pas un champs ou une propriété public");

                default:
                    throw new NotImplementedException("Seul les appels à des propriétés ou l'utilisation d'indexeur sur des listes est autorisé dans les expressions utilisé pour la récupération d'une PropertyRef sur un BusinessResult");
            }
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        private static object GetPathOf(BusinessResult br, Expression expression, ref int numberPaths)
        {
            // The counter goes up for every non-lambda node on entry and back down in the finally,
            // so it always equals the current depth below the lambda, and equals 1 on the
            // outermost member access.
            if (expression.NodeType != ExpressionType.Lambda) numberPaths++;
            try
            {
                // pour les lambdas usuels sur l'Editbag, on récupère l'expression dans l'operande, tels que x.MaPropriété ou x.MaListe[0].Propriété
                switch (expression.NodeType)
                {
                    case ExpressionType.Lambda:
                        {
                            LambdaExpression lambdaExpression = (LambdaExpression)expression;
                            return GetPathOf(br, lambdaExpression.Body, ref numberPaths);
                        }
                    case ExpressionType.Convert:
                        {
                            UnaryExpression unaryExpression = (UnaryExpression)expression;
                            return GetPathOf(br, unaryExpression.Operand, ref numberPaths);
                        }

                    case ExpressionType.Call:
                        MethodCallExpression methodCallExpression = (MethodCallExpression)expression;
                        Expression e = methodCallExpression.Arguments[0];
                        switch (methodCallExpression.Method.Name)
                        {
                            case "get_Item":
                                {
                                    if (e.NodeType != ExpressionType.Constant && e.NodeType != ExpressionType.MemberAccess)
                                    {
                                        throw new NotSupportedException(String.Format(System.Globalization.CultureInfo.CurrentCulture, "Les paramètres des [] doivent être des constantes ou des membres d'accès mais pas un {0}",
                                            e.NodeType));
                                    }
                                    int index = (int)GetValueOf(e);
                                    System.Collections.IList list = (System.Collections.IList)GetValueOf(methodCallExpression.Object);
                                    // The list element is located as a child entity of the
                                    // PropertyRef that stands for the list itself, so x.List[2]
                                    // yields the EntityRef of the third item under the List
                                    // property.
                                    return ((PropertyRef)GetPathOf(br, methodCallExpression.Object, ref numberPaths)).EntityChildRef[GetEntityRef(list[index])];
                                }
                        }
                        throw new NotImplementedException(methodCallExpression.Method.Name + " ne peut pas être appelé dans une expression de BR, seul maList[] ou OnElement peuvent être utilisé");

                    case ExpressionType.MemberAccess:
                        {
                            MemberExpression memberExpression = ((MemberExpression)expression);
                            Expression localisedExpression = memberExpression.Expression;
                            // This evaluates the whole member access, so localisedInstance is the
                            // value of the member, not of the object that owns it.
                            object localisedInstance = GetValueOf(memberExpression);
                            object parentRef = null;
                            IBusinessResultEntitySource businessResultEntitySource = localisedInstance as IBusinessResultEntitySource;
                            localisedInstance = GetEntityRef(localisedInstance);
                            // If the BusinessResult boolean is null, return null. This avoid Test against (BooleanField = null)
                            // to be considered as a Violation error and avoid using nullable on those fields.
                            if (businessResultEntitySource != null && localisedInstance == null)
                            {
                                return null;
                            }
                            // Root sources and plain values skip the walk upward; the closure
                            // checks below stop at the captured variable instead of climbing into
                            // the compiler-generated closure class.
                            if (businessResultEntitySource == null || !businessResultEntitySource.IsRootNode)
                            {   // NodeType = Constant.
                                // A captured local reads as a field of a compiler-generated
                                // closure object; treating it as a root makes its value become a
                                // top-level EntityRef.
                                if (localisedExpression.NodeType == ExpressionType.Constant && IsCompilerGeneratedValue(localisedExpression))
                                {
                                    return br.EntitiesRef[localisedInstance]; // le but est d'ajouter l'EntityRef dans le br si on rentre dans un lamda.
                                }
                                if (expression.NodeType == ExpressionType.MemberAccess && IsCompilerGeneratedValue(expression))
                                {
                                    return br.EntitiesRef[localisedInstance]; // le but est d'ajouter l'EntityRef dans le br si on rentre dans un lamda.
                                }
                                parentRef = GetPathOf(br, localisedExpression, ref numberPaths);
                            }
                            // With no parent the value becomes a top-level entity; indexing
                            // EntitiesRef is expected to add the entry when it is missing.
                            if (parentRef == null) return br.EntitiesRef[localisedInstance];
                            EntityRef parentEntityRef = parentRef as EntityRef;
                            if (parentEntityRef != null)
                            {
                                string propertyName = (((MemberExpression)expression).Member.Name);
                                PropertyRef propRef = parentEntityRef.PropertiesRef[propertyName];
                                // la feuille de la prop ref est une colleciton d'entité métier
                                if (localisedInstance is System.Collections.IEnumerable)
                                {
                                    return propRef;
                                }
                                // il s'agit d'une propriété directe
                                if (numberPaths == 1)
                                {
                                    if (localisedInstance == null || !Lanlavik.TypeHelper.IsRealClass(localisedInstance.GetType()))
                                        return propRef;
                                }
                                return propRef.EntityChildRef[localisedInstance];
                            }
                            else if ((localisedExpression.Type.GetInterface(typeof(IListViewBase).Name) != null))
                            {
                                return ((PropertyRef)parentRef).EntityChildRef[localisedInstance];
                            }
                            throw new NotSupportedException();
                        }
                    case ExpressionType.Constant:
                        {
                            object val = ((ConstantExpression)expression).Value;
                            // An entity source constant is replaced by its entity; a null entity
                            // yields no path.
                            val = GetEntityRef(val); // HACK : Used by the unit test to get the background bag from the view
                            if (val == null)
                            {
                                return null;
                            }
                            return br.EntitiesRef[val];
                        }
                    default:
                        throw new NotImplementedException("Seul les appels à des propriétés ou l'utilisation d'indexeur sur des listes est autorisé dans les expressions utilisé pour la récupération d'une PropertyRef sur un BusinessResult");
                }
            }
            finally
            {
                if (expression.NodeType != ExpressionType.Lambda) numberPaths--;
            }
        }

        private static bool IsCompilerGeneratedValue(Expression expression)
        {
            if (expression.NodeType == ExpressionType.Constant)
            {
                // Throws NullReferenceException when the constant is null.
                return IsCompilerGeneratedValue(((ConstantExpression)expression).Value.GetType());
            }
            if (expression.NodeType == ExpressionType.MemberAccess)
            {
                return IsCompilerGeneratedValue(((MemberExpression)expression).Member.ReflectedType);
            }
            throw new NotSupportedException();
        }

        private static bool IsCompilerGeneratedValue(Type type)
        {
            return type.IsDefined(typeof(System.Runtime.CompilerServices.CompilerGeneratedAttribute), false);
        }

        private static object GetEntityRef(object instance)
        {
            // Values implementing IBusinessResultEntitySource are keyed by the entity they supply,
            // so the same entity reached by different sources maps to one EntityRef.
            IBusinessResultEntitySource businessResultEntitySource = instance as IBusinessResultEntitySource;
            if (businessResultEntitySource != null)
            {
                instance = businessResultEntitySource.GetEntity();
            }
            return instance;
        }

        /// <summary>
        /// Collection of <see cref="BusinessViolation"/> related to Business Result.
        /// </summary>
        /// <returns></returns>
        public BusinessViolationCollection AllViolations()
        {
            return AllViolations(BusinessErrorKinds.Empty);
        }

        /// <summary>
        /// Collection of BusinessViolation for the specified error kind related to Business Result.
        /// </summary>
        /// <param name="errorKind">Error Kind.</param>
        /// <returns> Collection of <see cref="BusinessViolation"/> with the specifed error kind.</returns>
        public BusinessViolationCollection AllViolations(int errorKind)
        {
            // Entity-attached violations come first, with the result's own violations merged in
            // after them; either part can be null.
            BusinessViolationCollection entitiesViolations = this.EntitiesRef.AllViolations(errorKind);
            BusinessViolationCollection returnVal = this.Violations.AllViolations(errorKind);
            BusinessViolationCollection result;
            if (entitiesViolations == null)
            {
                result = returnVal;
            }
            else
            {
                // Merges into the collection returned by EntitiesRef.AllViolations, so that
                // returned instance is changed in place.
                entitiesViolations.Merge(returnVal);
                result = entitiesViolations;
            }
            return result;
        }

        /// <summary>
        /// Collection of <see cref="BusinessViolation"/> which are attached to entities. You should add violations to entities if you want to get some context related to
        /// the entity (entity name, IdEntity).
        /// </summary>
        /// <param name="entityType">The type of the entity of the context. If the violation is not attached to some context (view bag), the enity type of the violation is null.</param>
        /// <returns>Collection of <see cref="BusinessViolation"/> of the businessresult</returns>
        public BusinessViolationCollection AllViolations(Type entityType)
        {
            return AllViolations(BusinessErrorKinds.Empty, entityType);
        }

        /// <summary>
        /// Collection of BusinessViolation for the specified error kind and type entity which are attached to entities. You should add violations to entities if you want to get some context related to
        /// the entity (entity name, IdEntity).
        /// </summary>
        /// <param name="errorKind">Error Kind.</param>
        /// <param name="entityType">The type of the entity of the context. If the violation is not attached to some context (view bag), the enity type of the violation is null.</param>
        /// <returns> Collection of <see cref="BusinessViolation"/> with the specifed error kind.</returns>
        public BusinessViolationCollection AllViolations(int errorKind, Type entityType)
        {
            BusinessViolationCollection temp = this.AllViolations(errorKind);
            BusinessViolationCollection result = new BusinessViolationCollection();

            // AllViolations returns null when there are no violations at all, which gives an
            // empty result.
            if (temp == null) return result;
            foreach (BusinessViolation businessViolation in temp)
            {
                // Only violations that have an entity key are kept, so violations attached
                // directly to the result never match, even when entityType is null.
                if (businessViolation.EntityRefKey != null && businessViolation.EntityRefKey.EntityType == entityType)
                {
                    result.Add(businessViolation);
                }
            }
            return result;
        }

        /// <summary>
        /// Collection of Errors related to Business Result.
        /// </summary>
        /// <returns>
        /// Collection of <see cref="BusinessViolation"/> which contains only Error Level.
        /// </returns>
        public BusinessViolationCollection AllErrors()
        {
            return this.AllViolations(BusinessViolationLevel.Error);
        }

        /// <summary>
        /// Collection of Warnings related to Business Result.
        /// </summary>
        /// <returns> Collection of <see cref="BusinessViolation"/> which contains only Warning Level.</returns>
        public BusinessViolationCollection AllWarnings()
        {
            return this.AllViolations(BusinessViolationLevel.Warning);
        }

        /// <summary>
        /// Collection of Action related to Business Result.
        /// </summary>
        /// <returns>
        /// Returns a collection of <see cref="BusinessViolation"/> where Level equals Action.
        /// </returns>
        private BusinessViolationCollection AllViolations(BusinessViolationLevel action)
        {
            // Unlike the errorKind overloads, this one returns an empty collection rather than
            // null when nothing matches.
            BusinessViolationCollection returnVal = new BusinessViolationCollection();
            BusinessViolationCollection allViolations = this.AllViolations();
            if (allViolations != null)
            {
                foreach (BusinessViolation violation in allViolations)
                {
                    if (violation.Level == action)
                    {
                        returnVal.Add(violation);
                    }
                }
            }
            return returnVal;
        }

        /// <summary>
        /// Collection of <see cref="BusinessViolation"/> without the specify kind.
        /// </summary>
        /// <param name="errorKind">Error Kind to remove.</param>
        /// <returns> Collection of <see cref="BusinessViolation"/> by rejecting specified Error kind.</returns>
        public BusinessViolationCollection AllViolationsExcept(int errorKind)
        {
            BusinessViolationCollection returnVal = new BusinessViolationCollection();
            BusinessViolationCollection allViolations = this.AllViolations();
            if (allViolations != null)
            {
                foreach (BusinessViolation violation in allViolations)
                {
                    if (violation.ErrorKind != errorKind)
                    {
                        returnVal.Add(violation);
                    }
                }
            }
            return returnVal;
        }

        /// <summary>
        /// Collection of <see cref="BusinessViolation"/> where their error kind is not in errors list.
        /// </summary>
        /// <remarks>Cette function est utiliser par les classes generees apartir de metamodeles.</remarks>
        /// <param name="errors">list of Error Kind to remove.</param>
        /// <returns> Collection of BusinessViolation by rejecting specified Error kind.</returns>
        public BusinessViolationCollection AllViolationsExcept(List<int> errors)
        {
            BusinessViolationCollection returnVal = new BusinessViolationCollection();
            BusinessViolationCollection allViolations = this.AllViolations();
            if (allViolations != null)
            {
                foreach (BusinessViolation violation in allViolations)
                {
                    // List.Contains makes this a linear search per violation; duplicates in errors
                    // make no difference to the result.
                    if (!errors.Contains(violation.ErrorKind))
                    {
                        returnVal.Add(violation);
                    }
                }
            }
            return returnVal;
        }

        /// <summary>
        /// Merge the given BusinessResult with the caller BusinessResult.
        /// </summary>
        /// <param name="businessResultToMerge"></param>
        public void Merge(BusinessResult businessResultToMerge)
        {
            // Merging into itself would add each violation a second time while the same list is
            // being enumerated, so it is skipped.
            if (ReferenceEquals(this, businessResultToMerge)) return;
            if (businessResultToMerge != null && businessResultToMerge.HasViolations())
            {
                // Merge le BR principal
                if (businessResultToMerge.Violations != null && businessResultToMerge.Violations.Count > 0)
                {

                    foreach (Internal.BusinessViolation brV in businessResultToMerge.Violations)
                    {
                        // Violation objects are added by reference, not copied, so both results
                        // share the same instances afterwards.
                        this.Violations.Add(brV);
                    }
                }
                // On merge aussi les entities.
                this.MergeEntitiesCollection(this.EntitiesRef, businessResultToMerge.EntitiesRef);
            }
        }

        /// <summary>
        /// Merge the given <see cref="BusinessResult"/> with the caller <see cref="BusinessResult"/> in the specified <see cref="Expression"/>.
        /// Merge recursives PropertyReferences and EntityReferences.
        /// Example :
        /// BusinessResult brResult1 = SomethingRoutine;
        /// BusinessResult brResult2 = SomethingRoutine;
        /// BusinessResult brResult3 = SomethingRoutine;
        /// ONLY RESULTS 2 AND 3 WILL BE MERGED WITH RESULT 1
        /// brResult1.Merge(br => br.VARIABLEoOTHER, brResult2.Merge(brResult3));
        /// </summary>
        /// <typeparam name="TPropertyType">Property type of the field path</typeparam>
        /// <param name="path">Expression that identifies the location to merge</param>
        /// <param name="businessResultToMerge">Affected business result</param>
        public void Merge<TPropertyType>(Expression<Func<TPropertyType>> path, BusinessResult businessResultToMerge)
        {
            Requires.NotNull(path, "path");
            Requires.NotNull(businessResultToMerge, "businessResultToMerge");

            // Checked after the null guards, so passing null still throws even though a self-merge
            // is a no-op.
            if (ReferenceEquals(this, businessResultToMerge)) return;
            int l = 0;
            IBusinessViolationProvider violationProvider = (IBusinessViolationProvider)GetPathOf(this, path, ref l);
            EntityRef entityRef = violationProvider as EntityRef;
            if (entityRef != null)
            {
                EntityRefCollection newEntityRef = new EntityRefCollection();
                newEntityRef.Add(entityRef);
                // Only entities in the other result that match the path's EntityRef by IdEntity
                // are merged into it; the others are appended to a temporary collection and
                // dropped.
                this.MergeEntitiesCollection(newEntityRef, businessResultToMerge.EntitiesRef);
            }

            // The other result's own violations move under the node named by the path, not onto
            // this result's root list.
            foreach (Internal.BusinessViolation brV in businessResultToMerge.Violations)
            {
                violationProvider.Violations.Add(brV);
            }
        }

        /// <summary>
        /// Iterates to merge for EntityRef and inherited PropertyRef
        /// </summary>
        /// <param name="entitiesCollectionOrigin">This collection can be internal or external from the bag</param>
        /// <param name="entitiesCollectionToMerge"></param>
        internal void MergeEntitiesCollection(Internal.EntityRefCollection entitiesCollectionOrigin, Internal.EntityRefCollection entitiesCollectionToMerge)
        {
            if (entitiesCollectionToMerge != null && entitiesCollectionToMerge.Count > 0)
            {
                //Parcours tous les entityrefs
                foreach (Internal.EntityRef entityRefFromBRToMerge in entitiesCollectionToMerge)
                {
                    bool foundInEntitiesCollectionOrigin = false;
                    //Vérifie que chaque entityref à merger a bien un bien dans ce bag
                    foreach (Internal.EntityRef entityRefFromThisBR in entitiesCollectionOrigin)
                    {
                        // Entities are matched by IdEntity, with no check on entity type.
                        if (entityRefFromThisBR.IdEntity.Equals(entityRefFromBRToMerge.IdEntity))
                        {
                            foundInEntitiesCollectionOrigin = true;
                            //Si un entityref du bag principal est trouvé dans les entityrefs à merger on fusionne les données de l'entité
                            foreach (BusinessViolation entityViolation in entityRefFromBRToMerge.Violations)
                            {
                                entityRefFromThisBR.Violations.Add(entityViolation);
                            }
                            if (entityRefFromBRToMerge.PropertiesRef != null && entityRefFromBRToMerge.PropertiesRef.Count > 0)
                            {
                                //On vérifie que chaque propref à merger est déjà présent dans le bag principal
                                foreach (PropertyRef propertyRefToMerge in entityRefFromBRToMerge.PropertiesRef)
                                {
                                    bool foundInEntitiesCollectionToMerge = false;
                                    foreach (PropertyRef propertyRefFromThisBR in entityRefFromThisBR.PropertiesRef)
                                    {
                                        // Property names are compared ordinally, so the match is
                                        // case-sensitive.
                                        if (String.Equals(propertyRefToMerge.PropertyName, propertyRefFromThisBR.PropertyName, StringComparison.Ordinal))
                                        {

                                            foundInEntitiesCollectionToMerge = true;
                                            //Si la property est bien un EntityChildRef on recurse pour parcourir son noeud
                                            if (propertyRefToMerge.EntityChildRef != null && propertyRefToMerge.EntityChildRef.Count > 0)
                                            {
                                                this.MergeEntitiesCollection(propertyRefFromThisBR.EntityChildRef, propertyRefToMerge.EntityChildRef);
                                            }
                                            //On merge les violations de chaque propref
                                            foreach (BusinessViolation propertyViolation in propertyRefToMerge.Violations)
                                            {
                                                // Goes through the name indexer rather than
                                                // propertyRefFromThisBR, which targets the same
                                                // PropertyRef only when the indexer returns the
                                                // existing entry.
                                                entityRefFromThisBR.PropertiesRef[propertyRefFromThisBR.PropertyName].Violations.Add(propertyViolation);
                                            }
                                        }
                                    }
                                    if (!foundInEntitiesCollectionToMerge)
                                    {//Insère la propref telle quelle
                                        // An unmatched PropertyRef is inserted by reference, so it
                                        // is shared with the source result.
                                        entityRefFromThisBR.PropertiesRef.Add(propertyRefToMerge);
                                    }
                                }
                            }
                        }
                    }

                    // Insère l'entityref telle quelle si non trouvé
                    if (!foundInEntitiesCollectionOrigin)
                    {
                        // An unmatched EntityRef is shared by reference with the source result;
                        // later changes to one show up in the other.
                        entitiesCollectionOrigin.Add(entityRefFromBRToMerge);
                    }
                }
            }
        }
        /// <summary>
        /// Remove the specified violation and entities with this violation
        /// </summary>
        /// <param name="errorKind">Error Kind to remove from Violations and Entity References.</param>
        public void Clear(int errorKind)
        {
            if (this._violations != null)
            {
                // Walks backwards so removing an item does not shift the indexes still to be
                // visited.
                for (int i = _violations.Count - 1; i >= 0; i--)
                {
                    if (_violations[i].ErrorKind == errorKind)
                    {
                        _violations.Remove(_violations[i]);
                    }
                }
            }
            if (this._entitiesRef != null)
            {
                for (int j = this._entitiesRef.Count - 1; j >= 0; j--)
                {
                    // Whether an entity goes is decided by CanRemoveAfterClear, which is expected
                    // to drop the matching violations and report whether the entity is left empty.
                    if (this._entitiesRef[j].CanRemoveAfterClear(errorKind))
                    {
                        this._entitiesRef.Remove(this._entitiesRef[j]);
                    }
                }
            }
        }

        /// <summary>
        /// Gives all of the messages in the violation collection as a alphabetical bullet-pointed list.
        /// </summary>
        /// <returns>A concatenated composed of each message of the violation contained in the current object.</returns>
        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
        public string GetAllViolationMessages()
        {
            StringBuilder sb = new StringBuilder();
            // Only the result's own violations are listed; entity and property violations are left
            // out, and the order is insertion order, not alphabetical.
            foreach (BusinessViolation violation in this.Violations)
            {
                sb.AppendFormat("- {0}\n", violation.Message);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Gives all of the messages of a certain errorKind in the violation collection as a alphabetical bullet-pointed list.
        /// </summary>
        /// <returns>A concatenated composed of each message of the violation contained in the current object.</returns>
        public string GetAllViolationMessages(int errorKind)
        {
            StringBuilder sb = new StringBuilder();
            foreach (BusinessViolation violation in this.Violations)
            {
                if (violation.ErrorKind == errorKind)
                {
                    // This overload puts a leading space before the dash, unlike the one above.
                    sb.AppendFormat(" - {0}\n", violation.Message);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Move recursively all first level violations in the source expression to the destination expression.
        /// </summary>
        /// <param name="sourcePath">The source expression</param>
        /// <param name="destinationPath">The destination expression</param>
        public void MoveFirstLevelViolations(Expression sourcePath, Expression destinationPath)
        {
            int temp = 0;
            // Each path gets its own depth counter starting at zero.
            IBusinessViolationProvider sourcepath = (IBusinessViolationProvider)GetPathOf(this, sourcePath, ref temp);
            int temp2 = 0;
            IBusinessViolationProvider destinationPath1 = (IBusinessViolationProvider)GetPathOf(this, destinationPath, ref temp2);
            foreach (Internal.BusinessViolation brV in sourcepath.Violations)
            {
                destinationPath1.Violations.Add(brV);
            }
            // Cleared only after copying, so the destination keeps the same violation objects the
            // source held.
            sourcepath.Violations.Clear();
        }

        #endregion Methods
    }
}
