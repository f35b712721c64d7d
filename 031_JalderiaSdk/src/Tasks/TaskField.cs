namespace Jalderia.Sdk
{
  /// <summary>
  /// Field ids of a task search filter (ITaskManager.EnumTasks): ElementId is the id of the
  /// policy the task runs.
  /// </summary>
  public enum TaskField : long
  {
    ElementId = 1,
  }
}
