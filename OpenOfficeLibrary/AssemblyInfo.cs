using System.Runtime.CompilerServices;

// The tests write presentations with plain-text titles (PowerPointWriter.AddSlideTitleText):
// WPF blocks can't be made where they run.
[assembly: InternalsVisibleTo("BELRIDOR.Tests")]
