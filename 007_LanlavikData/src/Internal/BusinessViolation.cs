namespace Lanlavik.Data.Internal
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.Serialization;

    using Lanlavik.Data.Internal.ServiceModel;

    /// <summary>Class that represents Violation of a business rule</summary>
    /// <shortDescription>Erreur de validation</shortDescription>
    [DataContract]
    [Serializable]
    public class BusinessViolation : IBusinessViolation
    {
        /// <summary>Gets or sets the type of the resource.</summary>
        /// <value>The type of the resource.</value>
        [DataMember]
        public ResourceTypes ResourceType
        {
            get
            {
                return this._resourceType;
            }

            set
            {
                this._resourceType = value;
            }
        }

        /// <summary>Gets or sets the reference to the entity key trigger the violation.</summary>
        [DataMember]
        public EntityKey EntityRefKey
        {
            get
            {
                return this._entityRefKey;
            }

            set
            {
                this._entityRefKey = value;
            }
        }

        /// <summary>Gets or sets the level.</summary>
        /// <value>The level.</value>
        [DataMember]
        public BusinessViolationLevel Level { get => this._level; internal set => this._level = value; }

        /// <summary>Gets or sets the nom de la propriete qui a leve l'erreur de validation</summary>
        [DataMember]
        public string PropertyName
        {
            get
            {
                return this._propertyName;
            }

            set
            {
                this._propertyName = value;
            }
        }

        /// <summary>Gets or sets the id resource.</summary>
        /// <value>The id resource.</value>
        [DataMember]
        public string[] IdResource
        {
            get
            {
                return this._idsResource;
            }

            set
            {
                this._idsResource = value;
            }
        }

        /// <summary>Gets or sets arguments of the message ( parameter {0} {1} )</summary>
        [DataMember]
        public object[] Arguments
        {
            get
            {
                return this._arguments;
            }

            set
            {
                this._arguments = value;
            }
        }

        /// <summary>Gets or sets the kind of error</summary>
        [DataMember(Name = "ViolationError")]
        public int ErrorKind
        {
            get
            {
                return this._errorKind;
            }

            set
            {
                this._errorKind = value;
            }
        }

        /// <summary>Gets or sets the message.</summary>
        /// <value>The message.</value>
        [DataMember]
        public string Message
        {
            // The message is resolved on first read, so a message that was cleared or left empty
            // is looked up again from the resource ids.
            get
            {
                this.CheckMessage();
                return this._message;
            }

            set
            {
                this._message = value;
            }
        }

        /// <summary>Gets or sets the type of the show.</summary>
        /// <value>The type of the show.</value>
        [DataMember]
        public ShowTypes ShowType { get => this._showType; internal set => this._showType = value; }

        /// <summary>Gets or sets the parameters.</summary>
        /// <value>The parameters.</value>
        [DataMember]
        public BusinessParams Parameters
        {
            get
            {
                if (this._parameters == null)
                {
                    this._parameters = new BusinessParams();
                }

                return this._parameters;
            }

            set
            {
                this._parameters = value;
            }
        }

        #region Constructors

        /// <summary>Initializes a new instance of the <see cref="BusinessViolation"/> class. .</summary>
        /// <param name="violationError">Erreur ayant leve la violation de la regle metier.</param>
        /// <param name="idResource">Identifiant de la ressource qui contient le message a afficher.</param>
        /// <param name="entityRefKey">The instance entity ref key.</param>
        /// <param name="propertyName">The instance property name.</param>
        /// <param name="level">The level.</param>
        /// <param name="rt">The instance type of resource.</param>
        /// <param name="arguments">Arguments a substituer dans le message ( parameter {0} {1} )</param>
        public BusinessViolation(int violationError, string[] idResource, EntityKey entityRefKey, string propertyName, BusinessViolationLevel level, ResourceTypes rt, params object[] arguments)
        {
            // The message is resolved at the end of construction with the current language, so all
            // fields it uses must be set before the call.
            this.ErrorKind = violationError;
            // A null array is stored as given. CheckMessage then throws when it reads Length.
            this._idsResource = idResource;
            this.Arguments = arguments;
            this.EntityRefKey = entityRefKey;
            this.PropertyName = propertyName;
            this._level = level;
            this._resourceType = rt;
            this.CheckMessage();
        }

        /// <summary>Initializes a new instance of the <see cref="BusinessViolation"/> class. .</summary>
        /// <param name="violationError">Erreur ayant leve la violation de la regle metier.</param>
        /// <param name="idResource">Identifiant de la ressource qui contient le message a afficher.</param>
        /// <param name="entityRefKey">The instance entity ref key.</param>
        /// <param name="propertyName">The instance property name.</param>
        /// <param name="level">The level.</param>
        /// <param name="rt">The instance resources type.</param>
        /// <param name="arguments">Arguments a substituer dans le message ( parameter {0} {1} )</param>
        public BusinessViolation(int violationError, string idResource, EntityKey entityRefKey, string propertyName, BusinessViolationLevel level, ResourceTypes rt, params object[] arguments)
            : this(violationError, new string[] { idResource }, entityRefKey, propertyName, level, rt, arguments)
        {
        }

        #endregion

        #region Methods

        /// <summary>Checks the message.</summary>
        [SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "System.String.Format(System.String,System.Object[])")]
        private void CheckMessage()
        {
            // resolution de la ressource de message
            if (string.IsNullOrEmpty(this._message) && this._idsResource.Length > 0 && !string.IsNullOrEmpty(this._idsResource[0]))
            {
                if (this._resourceType == ResourceTypes.Framework)
                {
                    // With no language provider set, the default GetString is used. Otherwise the
                    // message is taken in the language of the current operation.
                    if (OperationContextFunc.GetCurrentLanguage == null)
                    {
                        this._message = Lanlavik.FrameworkResources.Instance.GetString(this._idsResource, this._arguments);
                    }
                    else
                    {
                        this._message = Lanlavik.FrameworkResources.Instance.GetStringByLanguage(OperationContextFunc.GetCurrentLanguage(), this._idsResource, this._arguments);
                    }
                }
                else
                {
                    if (OperationContextFunc.GetCurrentLanguage == null)
                    {
                        this._message = Lanlavik.ApplicationResources.Instance.GetString(this._idsResource, this._arguments);
                    }
                    else
                    {
                        this._message = Lanlavik.ApplicationResources.Instance.GetStringByLanguage(OperationContextFunc.GetCurrentLanguage(), this._idsResource, this._arguments);
                    }
                }
            }
        }

        #endregion
        #region IBusinessViolation Members

        /// <summary>
        /// The show type is set only through the interface, because the public setter is internal.
        /// </summary>
        void IBusinessViolation.SetUIViolationRender(ShowTypes showType)
        {
            this._showType = showType;
        }

        #endregion

        #region Attribute Fields

        private EntityKey _entityRefKey;

        /// <summary>Field for <see cref="PropertyName"/>.</summary>
        private string _propertyName;

        /// <summary>Field for <see cref="IdResource"/>.</summary>
        private string[] _idsResource;

        /// <summary>Field for <see cref="Arguments"/>.</summary>
        private object[] _arguments;

        /// <summary>Field for <see cref="ErrorKind"/>.</summary>
        private int _errorKind;

        /// <summary>Field for <see cref="Message"/>.</summary>
        private string _message;

        /// <summary>Field for <see cref="Level"/>.</summary>
        private BusinessViolationLevel _level;

        /// <summary>The resource type.</summary>
        private ResourceTypes _resourceType;

        /// <summary>Field for <see cref="Parameters"/>.</summary>
        private BusinessParams _parameters;

        /// <summary>Field for <see cref="ShowType"/>.</summary>
        private ShowTypes _showType;

        #endregion
    }
}
