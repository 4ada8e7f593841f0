namespace Telsarel.Interface.WMC.Infrastructure
{
	/// <summary>
	/// Marks a service that is registered in and retrieved from the <see cref="ServiceProvider"/>.
	/// </summary>
	public interface IService
	{
	}
}
