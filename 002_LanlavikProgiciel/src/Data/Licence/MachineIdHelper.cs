using System;
using System.Security.Cryptography;
using Lanlavik.Progiciel.Data;
using Lanlavik;

namespace Lanlavik.Progiciel.Data.Licence
{
    /// <summary>
    /// Fournit des méthodes d'accès aux informations d'identification de la machine
    /// </summary>
    public static class MachineIdHelper
    {
		/// <summary>
		/// Identifiant utilisé pour la machine qui dispose d'une licence générant des data serveur (pas d'activation de licence)
		/// </summary>
		public static readonly Guid DistantMachineId = new Guid("7F7310EA-7615-402D-AA85-EBA99C328AA7");
    }
}
