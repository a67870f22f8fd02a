/*
 * Named collection of Volume items, adding no members of its own.
 */
namespace Lanlavik.Progiciel.Data.Licence
{

	public class VolumeCollection : NamedValueCollection<Volume>
	{
		public VolumeCollection()
		{
		}
	}
}
