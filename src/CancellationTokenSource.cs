/// <summary>
/// One-way cancellation flag that can only go from false to true; each Token reads it live.
/// </summary>
public class CancellationTokenSource
{
	bool canceled;

	public CancellationTokenSource()
	{
	}

	public CancellationToken Token
	{
		get
		{
			return new CancellationToken(this);
		}
	}

	public bool IsCancelationRequested
	{
		get { return canceled; }
	}

	public void Cancel()
	{
		canceled = true;
	}
}
