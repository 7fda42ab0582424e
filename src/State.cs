/// <summary>
/// One state of a StateMachine; states are shared, so what they keep lives on the owner.
/// </summary>
public abstract class State<T> {
	public virtual void Enter(T owner) {
	}

	public abstract void Execute(T owner);

	public virtual void Exit(T owner) {
	}
}
