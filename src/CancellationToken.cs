/*
 * Minimal cancellation token that reports cancellation only when it has a source and that source
 * was cancelled. None and default tokens never report it.
 */
using System;

public struct CancellationToken
{
	CancellationTokenSource source;
	public static readonly CancellationToken None = new CancellationToken(null);

	public CancellationToken(CancellationTokenSource source)
	{
		this.source = source;
	}

	public bool IsCancellationRequested
	{
		get
		{
			return source != null && source.IsCancelationRequested;
		}
	}

	public void ThrowIfCancellationRequested()
	{
		if (IsCancellationRequested)
			throw new OperationCanceledException();
	}
}
