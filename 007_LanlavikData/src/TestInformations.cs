using System.Collections.Generic;

namespace Lanlavik.Data
{
    /// <summary>
    /// Classe permettant de renseigner des informations pour les pas de tests
    /// </summary>
    public static class TestInformations
    {
        /// <summary>
        /// Shared by the whole process and not synchronized. The capacity of 4 is only the starting
        /// size; the queue grows as needed.
        /// </summary>
        private static Queue<string> _currentStepDescriptions = new Queue<string>(4);

        /// <summary>
        /// Valeur de description du pas suivant (dépile une info de pas de test)
        /// </summary>
        public static string NextStepDescription
        {
            // Items come out first in, first out. Dequeue throws InvalidOperationException when
            // the queue is empty, so check IsEmpty first.
            get { return _currentStepDescriptions.Dequeue(); }
        }

        /// <summary>
        /// Indique si la pile est vide
        /// </summary>
        public static bool IsEmpty
        {
            get { return _currentStepDescriptions.Count == 0; }
        }

        /// <summary>
        /// Ajoute une description de pas de test
        /// </summary>
        /// <param name="value">libellé de description</param>
        public static void AddCurrentStepDescription(string value)
        {
            _currentStepDescriptions.Enqueue(value);
        }
    }
}
