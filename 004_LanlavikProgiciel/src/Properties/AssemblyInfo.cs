using System.Runtime.CompilerServices;

// The tests set the contexts through their test hooks (ServiceContext.TestContext, ClientContext.TestContext).
[assembly: InternalsVisibleTo("Backend.Tests")]
