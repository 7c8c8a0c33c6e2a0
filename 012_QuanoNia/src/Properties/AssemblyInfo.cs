using System.Runtime.InteropServices;

// Every public class and interface of this library is seen by the platform's native programs
// (the classes without their own ComVisible rely on this); the Guid names the type library.
[assembly: ComVisible(true)]
[assembly: Guid("1CFBF419-B33E-4178-BFA4-5554251E55FC")]
