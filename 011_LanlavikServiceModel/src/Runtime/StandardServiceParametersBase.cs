namespace Lanlavik.ServiceModel.Runtime
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Security;
    using System.Security.Cryptography.X509Certificates;
    using System.ServiceModel.Dispatcher;

    using Lanlavik.ServiceModel.Configuration;

    /// <summary>Parameters for a service contract implementation.</summary>
    public class StandardServiceParametersBase
    {
        #region Fields

        /// <summary>
        /// Per-thread override of the side, so a test can change Side on its own thread without
        /// affecting other threads.
        /// </summary>
        [ThreadStatic]
        private static Side? _testSide;

        private readonly Side _side;
        /// <summary>
        /// Shared by all threads; set once through RegisterServiceParametersType before
        /// CreateServiceParameters is used.
        /// </summary>
        private static Type _realServiceParametersType;
        private bool _changeContextInSecondaryThreadAllowed = false;
        /// <summary>
        /// Null until assigned; readers must handle a null collection.
        /// </summary>
        private Collection<string> _librariesWithoutContracts = null;
        private bool _isDebugMode = false;
        #endregion

        #region Constructors and Destructors

        /// <summary>Parameter constructor.</summary>
        /// <param name="side"><see cref="Side" />.</param>
        public StandardServiceParametersBase(Side side)
        {
            _side = side;
        }

        #endregion

        


        #region Properties
        /// <summary>
        /// Gets or sets a value indicating whether change context in secondary thread allowed.
        /// </summary>
        /// <value>
        /// <c>true</c> if change context in secondary thread allowed; otherwise, <c>false</c>.
        /// </value>
        public bool ChangeContextInSecondaryThreadAllowed
        {
            get
            {
                return _changeContextInSecondaryThreadAllowed;
            }

            set
            {
                _changeContextInSecondaryThreadAllowed = value;
            }
        }

        /// <summary>Libraries that are in source format with no associated contracts.</summary>
        public Collection<string> LibrariesWithoutContracts
        {
            get
            {
                return _librariesWithoutContracts;
            }

            set
            {
                _librariesWithoutContracts = value;
            }
        }

        /// <summary>Side of the service.</summary>
        public Side Side
        {
            get
            {
                // The thread's test side, when set, takes precedence over the side given to the
                // constructor.
                if (_testSide.HasValue)
                {
                    return _testSide.Value;
                }

                return _side;
            }
        }

        /// <summary>Side of the service.</summary>
        internal static Side? TestSideContext
        {
            get
            {
                return _testSide;
            }

            set
            {
                _testSide = value;
            }
        }

        /// <summary>Is launch in debug mode all assemblies are installed and load directly from PIS folder</summary>
        public bool IsDebugMode
        {
            get
            {
                return _isDebugMode;
            }
            set
            {
                _isDebugMode = value;
            }
        }

        /// <summary>
        /// Not set by this class; readers such as ProxyBase get a NullReferenceException when it
        /// has not been assigned.
        /// </summary>
        internal static StandardServiceParametersBase StandardParameters { get; set; }
        #endregion

        #region Methods
        internal static void RegisterServiceParametersType(Type serviceParametersType)
        {
            _realServiceParametersType = serviceParametersType;
        }
        /// <summary>
        /// The registered type must have a public constructor taking a single Side argument, since
        /// Activator passes exactly that.
        /// </summary>
        internal static StandardServiceParametersBase CreateServiceParameters(Side side)
        {
            if (_realServiceParametersType == null)
            {
                // If the real type is not registered, we choose by default the base type StandardServiceParameterBase 
                // !!!Standard targetting platform only, it has no impact on Full Framework platform
                return new StandardServiceParametersBase(side);
            }
            // Otherwise ... we create with the real registered type
            // !!!Standard targetting platform only, it has no impact on Full Framework platform
            return (StandardServiceParametersBase)Activator.CreateInstance(_realServiceParametersType, new object[] { side });
        }
        #endregion
    }
}
