/*
 * Command queue contract. Command<T> returns a T that must derive from Command and have a
 * parameterless constructor, and Enqueue adds a command.
 */
namespace Mivitec
{
	public interface ICommandQueue
	{
		void Enqueue(Command command);

		T Command<T>() where T : Command, new();
	}
}
