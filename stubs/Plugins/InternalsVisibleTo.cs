// Lets the test assembly reach the test-only members of the stand-ins.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]
