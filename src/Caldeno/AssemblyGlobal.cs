namespace Caldeno
{
	/// <summary>
	/// Assembly metadata constants.
	/// </summary>
	public static class AssemblyGlobal
	{
		/// <summary>
		/// App Company Name
		/// </summary>
		public const string Company = "UXDivers";

        /// <summary>
        /// App Product Line
        /// </summary>
		public const string ProductLine = "Grial UIKit";

        /// <summary>
        /// Current Year
        /// </summary>
		public const string Year = "2017";

        /// <summary>
        /// Copyright Description
        /// </summary>
		public const string Copyright = "UXDivers - 2017";

        /// <summary>
        /// Release configuration
        /// </summary>
		public const string Configuration = "Release";
	}
}
