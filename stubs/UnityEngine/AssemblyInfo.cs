// Lets the tests read the engine stand-in's own state (what a frame rendered, animator events).
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]
