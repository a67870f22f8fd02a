using System.Collections.Generic;

namespace Lanlavik.ServiceModel.Configuration
{
    /// <summary>
    /// Classe qui encapsule une collection de contrat
    /// </summary>
    internal class ServiceGroup
    {
        /// <summary>
        /// Set once by the constructor; the contract collection stays replaceable through its
        /// setter.
        /// </summary>
        private readonly string _name = string.Empty;

        /// <summary>
        /// Nom du groupe
        /// </summary>
        internal string Name
        {
            get { return _name; }
        }


        /// <summary>
        /// Keyed by contract name as chosen by whoever fills it; the dictionary rejects a duplicate
        /// key on Add.
        /// </summary>
        private Dictionary<string, ContractBase> _contractCollection = new Dictionary<string, ContractBase>();

        /// <summary>
        /// Collection de contrats
        /// </summary>
        internal Dictionary<string, ContractBase> ContractCollection { get => _contractCollection; set => _contractCollection = value; }

        /// <summary>
        /// Constructeur
        /// </summary>
        /// <param name="name">Nom du groupe</param>
        internal ServiceGroup(string name)
        {
            _name = name;
        }
    }
}
