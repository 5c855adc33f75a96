using System.Runtime.CompilerServices;

// The tests (tests/Tests.csproj) reach the program's internal model classes.
[assembly: InternalsVisibleTo("OblaRa.Tests")]
