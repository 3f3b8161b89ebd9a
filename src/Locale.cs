using System.Runtime.CompilerServices;

using Melmedex.Core.Locale;

namespace Melmedex.MultiphysicsCoupling.GUI
{
	/// <summary>
	/// Class containing all resources in an embeddable, cached way.
	/// All methods are marked with MethodImpl attribute for not being inlined.
	/// Otherwise, the locale strings may be lost.
	/// All explicitly not defined parameters in messages are resolved using the string.Empty argument.
	/// This is default in this class.
	/// </summary>
	internal static class Locale
	{
		/// <summary>
		/// A single empty-string argument, so a placeholder that has no value given resolves to
		/// empty text.
		/// </summary>
		private static readonly object[] EmptyArgArray = new object[] { System.String.Empty };

		[MethodImpl( MethodImplOptions.NoInlining )]
		internal static string SolutionInformation()
		{
			return Message.Format( "Solution Information", EmptyArgArray );
		}
		
		[MethodImpl( MethodImplOptions.NoInlining )]
		internal static string SceneViewTabTextBase()
		{
			// The trailing " : " is kept so that a chart name can be appended.
			return Message.Format( "System Coupling Chart Monitor : " );
		}
		
		[MethodImpl( MethodImplOptions.NoInlining )]
		internal static string SceneViewTabTextDefault()
		{
			return Message.Format( "No data" );
		}
	}

}
