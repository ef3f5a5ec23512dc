/// <summary>
/// The daily tasks window (Interface.TaskWindow): a TaskCard for each open task of
/// BalanceController.TaskList, rebuilt whenever the server's answers change the task state. It
/// wakes with the scene so that it hears the state from login on, and stays hidden until opened.
/// </summary>
public class TaskWindow : MemberList
{
	void Awake()
	{
		ServerController.OnTaskUpdate += UpdateWindow;
		gameObject.SetActive(false);
	}

	void OnEnable()
	{
		UpdateWindow();
	}

	public void UpdateWindow()
	{
		Load(BalanceController.Instance.TaskList.Count);
	}

	public void Close()
	{
		Interface.Instance.CloseTaskWindow();
	}
}
