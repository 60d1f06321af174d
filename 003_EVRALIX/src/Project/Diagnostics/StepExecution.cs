using System;

namespace EVRALIX.Project.Diagnostics
{
	public abstract class StepExecution : IDisposable
	{
		public int ID { get; set; }

		/// <summary>
		/// Subclasses override this to free their own resources; Dispose() always passes true.
		/// </summary>
		public abstract ExecutionType ExecutionType { get; }
		public abstract int TestID { get; set; }

		// Standard dispose pattern
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			// No unmanaged resources to clean up at this level
		}
	}
}
