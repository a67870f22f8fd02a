using System.Runtime.CompilerServices;

// 004 (IP.ServiceModel) uses internal members of both halves of IP.Data; the tests reach the licence rules.
[assembly: InternalsVisibleTo("IP.ServiceModel")]
[assembly: InternalsVisibleTo("Backend.Tests")]
