/*
 * Creates a native embedded database object in unmanaged memory, sized by ScdriverInterop and
 * initialised by its native constructor, and frees that memory on Dispose. The object is reached
 * through a separate pointer-sized cell, so sdkEmbedded must be dereferenced once to get the
 * object's address. The lock, memory-page and connection properties only store values, with
 * defaults of 65536, 3000 and 8.
 */
using System ;
using scdriverNative ;
using System.Runtime.InteropServices ;

namespace Obbetec.Data.ObbetecClient
{
	public class ObbetecEmbedded : System.IDisposable
	{
		unsafe private CEmbeddedDB* sdkEmbedded = null ;
		int maxLocks = 65536;
		int memPages = 3000;
		int maxConnections = 8;
		private bool isDbOpen = false;
		
		public unsafe ObbetecEmbedded()
		{
			// A pointer-sized cell that will hold the native object's address; sdkEmbedded ends
			// up pointing at this cell, not at the object.
			CEmbeddedDB* ptr = (CEmbeddedDB*) Marshal.AllocHGlobal ( sizeof ( void* ) );
			// Lets the finally block free the cell if any step before this flag is set throws.
			bool constructed = false;
		
			try
			{
				if ( ptr != null ) 
				{
							
					new Dependency();	
					sdkEmbedded = ( CEmbeddedDB* ) Marshal.AllocHGlobal ( ScdriverInterop.CEmbeddedDB_GetSize() );
					*(void**) ptr = sdkEmbedded;

					ScdriverInterop.CEmbeddedDB_ctor( sdkEmbedded );	
					// From here the field points at the cell that holds the object's address,
					// which Dispose reads back.
					sdkEmbedded = ptr;
				}
				else
				{
					sdkEmbedded = null;
				}
				constructed = true;
			}
			finally
			{
				if ( !constructed && ptr != null ) Marshal.FreeHGlobal ( (IntPtr) ptr );
			}
		}		
		
		unsafe private void releaseSDKEmbedded()
		{
			if ( sdkEmbedded != null )
			{
				Marshal.FreeHGlobal ( (System.IntPtr) ( * ( void** ) sdkEmbedded ) );
				Marshal.FreeHGlobal ( ( System.IntPtr ) sdkEmbedded );			
			}
		}
	
		public int MaxLocks
		{
			get
			{
				return maxLocks;
			}
			
			set
			{
				maxLocks = value;
			}
		}	
		
		public int MemoryPages
		{
			get
			{
				return memPages;
			}
			
			set 
			{
				memPages = value;
			}
		}
	
		public int MaxConnections
		{
			get
			{
				return maxConnections;
			}
			
			set 
			{
				maxConnections = value;
			}
		}
		
		private void ThrowServerException ( string msg )
		{
			throw new ServerException ( msg );
		}		
			
		protected virtual unsafe void Dispose( bool disposing )
		{
			if ( disposing ) 
			{	
				// Frees the object block, then the cell, and clears the field so that a second
				// Dispose frees nothing.
				CEmbeddedDB* tmp = sdkEmbedded;
				if ( tmp != null ) 
				{
					Marshal.FreeHGlobal ( (System.IntPtr) ( * ( void** ) tmp ) );
					Marshal.FreeHGlobal ( ( System.IntPtr ) tmp );			
					sdkEmbedded = null;
				}
			}
		}
		
		public void Dispose()
		{
			Dispose ( true );
			System.GC.SuppressFinalize(this);
		}
		
	}
}
