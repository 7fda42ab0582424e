/// <summary>
/// Holds the current state of its owner; Update runs the state's Execute.
/// </summary>
public class StateMachine<T> {
	T _owner;
	State<T> _currentState;

	public StateMachine(T owner) {
		_owner = owner;
	}

	public State<T> CurrentState {
		get { return _currentState; }
	}

	/// <summary>
	/// Sets the state without Exit or Enter.
	/// </summary>
	public void SetCurrentState(State<T> state) {
		_currentState = state;
	}

	public void ChangeState(State<T> state) {
		if (null != _currentState) {
			_currentState.Exit(_owner);
		}
		_currentState = state;
		_currentState.Enter(_owner);
	}

	public void Update() {
		if (null != _currentState) {
			_currentState.Execute(_owner);
		}
	}
}
