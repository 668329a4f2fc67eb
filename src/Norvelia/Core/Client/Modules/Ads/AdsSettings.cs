namespace Norvelia.Core.Client.Modules.Ads
{
	/// <summary>
	/// Adds a load timeout to the shared module fields.
	/// </summary>
	public class AdsSettings : ModuleSettings
	{
		/// <summary>
		/// The load time out. Time session will wait for ad to load before erroring out.
		/// </summary>
		public float LoadTimeOut;
	}
}
