using System;

/// <summary>
/// A window handle as USER32 takes it.
/// </summary>
internal struct HWND__ { }

/// <summary>
/// Pointer-sized cell holding a GCHandle to a query-done callback delegate.
/// </summary>
internal struct CallbackRoot { private IntPtr handle; }

/// <summary>
/// Pointer-sized cell holding a GCHandle to an ObbetecCommand.
/// </summary>
internal struct CommandRoot { private IntPtr handle; }
