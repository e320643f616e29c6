/*
 * Anything that exposes a read-only string Id.
 */
namespace Mivitec
{
	public interface IIdentifier
	{
		string Id { get; }
	}
}
