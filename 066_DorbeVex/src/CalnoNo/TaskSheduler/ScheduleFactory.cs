/*
 * Lazily creates one shared factory, which hands out new SheduleEdit instances typed as
 * BaseSheduleEdit.
 */
namespace CalnoNo.TaskSheduler
{
	public class ScheduleFactory
	{
		private static ScheduleFactory _instance = null;

		public static ScheduleFactory Instance
		{
			get
			{
				if (_instance==null) 
				{
					_instance = new ScheduleFactory();
				}
				return _instance;
			}
		}

		private ScheduleFactory()
		{
		}

		public CalnoNo.TaskSheduler.BaseSheduleEdit CreateSheduleEdit()
		{
			return new CalnoNo.TaskSheduler.SheduleEdit();
		}
	}
}
