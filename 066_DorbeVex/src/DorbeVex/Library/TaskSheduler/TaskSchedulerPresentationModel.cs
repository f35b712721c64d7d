/*
 * Presentation model that passes each task lookup by account id straight to the data provider
 * given to its constructor.
 */
using CalnoNo.TaskSheduler;

namespace DorbeVex.Library.TaskSheduler
{
	public sealed class TaskSchedulerPresentationModel
	{
		private ITaskSchedulerDataProvider _dataProvider;

		#region Constructors

		public TaskSchedulerPresentationModel(ITaskSchedulerDataProvider dataProvider)
		{
			_dataProvider = dataProvider;
		}

		#endregion
		
		public TaskTimeBase GetTask(long accountId)
		{
			return _dataProvider.GetTask(accountId);
		}
	}
}
