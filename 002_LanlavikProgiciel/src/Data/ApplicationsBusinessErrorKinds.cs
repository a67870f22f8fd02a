/*
 * Reserves blocks of business error identifiers on top of BusinessErrorKinds, one public static
 * base per module prefix. Each base comes from the inherited GetNewBaseId, given ApplicationBase,
 * a starting offset and a block size of 1000000. The offsets follow one another with no gap, so
 * the blocks laid end to end cover offsets 1 to 31000000.
 */
using Lanlavik.Data;

namespace Lanlavik.Progiciel.Data
{
	/// <summary>
	/// Store result codes.
	/// </summary>
	public class ApplicationsBusinessErrorKinds : BusinessErrorKinds
	{
		/// <summary>
		/// Initialise l'instance de la classe
		/// </summary>
		public ApplicationsBusinessErrorKinds()
		{ }

		#region Dot Net Framework

		/// <summary>
		/// Identifiant de base des exceptions
		/// </summary>
		public static int XXBase = GetNewBaseId(ApplicationBase, 1, 1000000);

        /// <summary>
        /// Offsets step by exactly the block size: XXBase starts at 1, MFBase at 1000001, PVBase at
        /// 2000001, so block n (counting XXBase as 0) starts at n*1000000+1. Static initializers
        /// run in this textual order when the type is first initialized.
        /// </summary>
        public static int MFBase = GetNewBaseId(ApplicationBase, 1000001, 1000000);
        public static int PVBase = GetNewBaseId(ApplicationBase, 2000001, 1000000);
        public static int COBase = GetNewBaseId(ApplicationBase, 3000001, 1000000);
        public static int GIBase = GetNewBaseId(ApplicationBase, 4000001, 1000000);
        public static int GCBase = GetNewBaseId(ApplicationBase, 5000001, 1000000);
        public static int PABase = GetNewBaseId(ApplicationBase, 6000001, 1000000);
        public static int GTBase = GetNewBaseId(ApplicationBase, 7000001, 1000000);
        public static int PRBase = GetNewBaseId(ApplicationBase, 8000001, 1000000);
        public static int CVBase = GetNewBaseId(ApplicationBase, 9000001, 1000000);
        /// <summary>
        /// CFGIPBase follows the same sequence; its offset 10000001 makes it block 10, the
        /// eleventh.
        /// </summary>
        public static int CFGIPBase = GetNewBaseId(ApplicationBase, 10000001, 1000000);
        public static int SUBase = GetNewBaseId(ApplicationBase, 11000001, 1000000);
        public static int GDBase = GetNewBaseId(ApplicationBase, 12000001, 1000000);
        public static int JABase = GetNewBaseId(ApplicationBase, 13000001, 1000000);
        public static int JBBase = GetNewBaseId(ApplicationBase, 14000001, 1000000);
        public static int APBase = GetNewBaseId(ApplicationBase, 15000001, 1000000);
        public static int VCBase = GetNewBaseId(ApplicationBase, 16000001, 1000000);
        public static int PCBase = GetNewBaseId(ApplicationBase, 17000001, 1000000);
        public static int CCBase = GetNewBaseId(ApplicationBase, 18000001, 1000000);
        public static int POBase = GetNewBaseId(ApplicationBase, 19000001, 1000000);
        public static int TNBase = GetNewBaseId(ApplicationBase, 20000001, 1000000);
        public static int TCBase = GetNewBaseId(ApplicationBase, 21000001, 1000000);
        public static int SDBase = GetNewBaseId(ApplicationBase, 22000001, 1000000);
        public static int ADBase = GetNewBaseId(ApplicationBase, 23000001, 1000000);
        public static int CPBase = GetNewBaseId(ApplicationBase, 24000001, 1000000);
        public static int EPBase = GetNewBaseId(ApplicationBase, 25000001, 1000000);
        public static int KPBase = GetNewBaseId(ApplicationBase, 26000001, 1000000);
        public static int BPBase = GetNewBaseId(ApplicationBase, 27000001, 1000000);
        public static int DRBase = GetNewBaseId(ApplicationBase, 28000001, 1000000);
        public static int DSBase = GetNewBaseId(ApplicationBase, 29000001, 1000000);
        /// <summary>
        /// DOBase is the last block, starting at 30000001 and ending at 31000000; a further base
        /// starting at 31000001 would keep the blocks contiguous.
        /// </summary>
        public static int DOBase = GetNewBaseId(ApplicationBase, 30000001, 1000000);
        #endregion
    }
}
