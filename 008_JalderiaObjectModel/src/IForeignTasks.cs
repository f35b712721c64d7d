/*
 * Declares task handling for an agent: CreateTask returns the id that StartTask, progress, stage,
 * trace upload and FinalizeTask then take.
 */
using System;
using System.Collections.Generic;


namespace Jalderia.ObjectModel
{
    
    public interface IForeignTasks
    {
        IEnumerable<Task> GetTasks(Guid  agentId);
        Guid CreateTask(Guid parentTaskId, string target);
        void FinalizeTask(Guid taskId,  AgentTaskResult result);
        void SetTaskProgress(Guid taskId, Int64 progress);
        void SetTaskStage(Guid taskId, string stage);
        void StartTask(Guid taskId);
        void UploadTaskTraceFiles(Guid taskId, byte[] stream);
    }

}
