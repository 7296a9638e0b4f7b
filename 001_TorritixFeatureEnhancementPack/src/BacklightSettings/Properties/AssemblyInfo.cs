using System.Runtime.InteropServices;

// Only the property page is visible to COM, so RegisterAssembly runs RegisterServer for it alone
// and not for PropertySheetBase.
[assembly: ComVisible(false)]
