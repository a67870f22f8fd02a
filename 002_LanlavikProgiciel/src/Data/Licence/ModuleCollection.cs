/*
 * Named collection of Module items, adding no members of its own.
 */
namespace Lanlavik.Progiciel.Data.Licence
{
	public class ModuleCollection : NamedValueCollection<Module>
	{
		public ModuleCollection()
		{
		}
	}
}
