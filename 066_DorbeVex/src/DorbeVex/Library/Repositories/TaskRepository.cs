/*
 * Turns a client-service Task into a scheduler time and saves it for a login. Save checks the task
 * and each trigger. It maps the trigger's frequency code to a daily, weekly or monthly trigger
 * starting today at the trigger's hour and minute. It saves only the first trigger that produced a
 * time and stops the loop there.
 */
using System;
using System.Collections.Generic;
using CalnoNo.TaskSheduler;
using DorbeVex.Common;
using DorbeVex.Integration.Scheduler;
using DorbeVex.Repositories;
using DorbeVex.Web.ClientService;

namespace DorbeVex.Library.Repositories
{
	public class TaskRepository : IRepository<Web.ClientService.Task>
	{
		public void Save(Web.ClientService.Task task, string login)
		{
			Guard.AgainstNull(task, "Task is null instead of object");

			foreach (var taskTrigger in task.TaskTriggers)
			{
				Guard.AgainstNull(taskTrigger, "Task trigger is null instead of object");
				Guard.AgainstNull(taskTrigger.Frequency, "Task trigger frequency is null instead of object");
				Guard.AgainstNull(taskTrigger.StartDateTime, "Task trigger StartDateTime is null instead of object");

				TaskTimeBase taskTime = null;
				switch (taskTrigger.Frequency.Code)
				{
					case FrequencyCode.DAILY:
						var trigger = new DailyTrigger((short) taskTrigger.StartDateTime.Value.Hour, (short) taskTrigger.StartDateTime.Value.Minute);
						trigger.BeginDate = DateTime.Now.Date;

						if (taskTrigger.RepeatIntervalMinutes != null)
						{
							// A daily repeat spans 1440 minutes, the whole day, and the interval
							// is set only when it is shorter than that, e.g. 60 repeats hourly
							// while 1440 leaves it unset.
							trigger.DurationMinutes = 1440;

							if ((trigger.DurationMinutes > taskTrigger.RepeatIntervalMinutes.GetValueOrDefault()) && (taskTrigger.RepeatIntervalMinutes != null))
							{
								trigger.IntervalMinutes = taskTrigger.RepeatIntervalMinutes.Value;
							}
						}

						taskTime = TaskTimeBase.CreateTaskTime(trigger);
						break;

					case FrequencyCode.WEEKLY:
						// The first '1' in the mask picks the value: a mask of "0010000" gives
						// index 2, plus one is 3, which is cast to DaysOfTheWeek.
						var hoursMask = taskTrigger.DaysOfWeekOrderNumberMask.IndexOf("1") + 1;
				        var weeklyTrigger = new WeeklyTrigger((short) taskTrigger.StartDateTime.Value.Hour,
				                                              (short) taskTrigger.StartDateTime.Value.Minute,
				                                              (DaysOfTheWeek) (short) hoursMask);
				        weeklyTrigger.BeginDate = DateTime.Now.Date;
						taskTime = TaskTimeBase.CreateTaskTime(weeklyTrigger);
						break;

					case FrequencyCode.MONTHLY:
						var monthlyTrigger = new MonthlyTrigger((short) taskTrigger.StartDateTime.Value.Hour, (short) taskTrigger.StartDateTime.Value.Minute,
						                                        new[] {taskTrigger.DaysOfMonthMask.IndexOf("1") + 1});
						monthlyTrigger.BeginDate = DateTime.Now.Date;
						taskTime = TaskTimeBase.CreateTaskTime(monthlyTrigger);
						break;
				}

				// Frequency codes outside the three cases leave taskTime null, so that trigger is
				// skipped.
				if (taskTime != null)
				{
					TaskService.SaveTaskTORNEVO(login, taskTime, null);
					break;
				}
			}
		}
	}
}
