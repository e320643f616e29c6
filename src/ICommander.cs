/*
 * Declares one awaitable Execute overload per command type. The compiler picks the handler from
 * the argument's static type, and each handler returns a UniTask the caller can await before
 * issuing the next command.
 */
using System.Runtime.CompilerServices;
using UniRx.Async;

namespace Mivitec
{
	public interface ICommander
	{
		UniTask Execute(Draw o);

		UniTask Execute(ConnectBegin o);

		UniTask Execute(ConnectEnd o);

		UniTask Execute(BeginSequence o);

		UniTask Execute(CompleteSequence o);

		UniTask Execute(GameOver o);

		UniTask Execute(Collapse o);

		UniTask Execute(Block o);

		UniTask Execute(Strike o);

		UniTask Execute(UpdateAnchor o);

		UniTask Execute(Discard o);

		UniTask Execute(ChooseCard o);

		UniTask Execute(CreateShield o);

		UniTask Execute(RemoveShield o);

		UniTask Execute(ShowHand o);
	}
}
