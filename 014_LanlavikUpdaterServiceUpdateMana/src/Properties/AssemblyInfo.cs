using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Lanlavik.UpdaterService")]
