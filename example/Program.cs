/*
 * Registers the job service module with a service container and takes the job service from it. It
 * then records one GPIO write into a procedure LedOn and registers that procedure under library
 * Board on the node. A job's Main records a write, a read and a call to that library procedure, is
 * printed and executed on the node, and the receipt is printed with its RDPI handle.
 */
using System;
using Intel.Composite.Interface;
using Intel.DAL.Builders.Private.LogicalBuilders;
using Intel.DAL.Services.Job.Impl;
using Intel.DAL.Services.TargetTopology;

namespace Intel.DAL.Services.Job.Example
{
    /// <summary>
    /// Does the host's part: loads the job service module, gives a device its procedure libraries,
    /// then builds, prints and executes one job on the device.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            ServiceContainer registry = new ServiceContainer();
            new JobServiceModule(registry).Initialize();
            IJobService jobService = registry.GetService<IJobService>();

            Node node = new Node("Board0");
            IProcedure ledOn = jobService.CreateProcedure("LedOn");
            // This call only records a write statement into ledOn; the write happens when a job
            // that calls ledOn is executed.
            jobService.GetBuilder<IGpio>(ledOn).Write(7, true);
            ProcedureLibraries libraries = new ProcedureLibraries();
            libraries.AddProcedure("Board", ledOn);
            node.AddService<IProcedureLibraries>(libraries);

            IJob job = jobService.CreateJob("Example");
            IGpio gpio = jobService.GetBuilder<IGpio>(job.Main);
            // Calls on gpio append statements to job.Main in call order, so the write comes before
            // the read.
            gpio.Write(3, true);
            // Only records the read; the value read during execution lands in receipt.Results.
            gpio.Read(3);
            job.Main.AddCall(jobService.GetLibraryProcedure(node, "LedOn", "Board"));
            Console.Write(job);

            IExecutionReceipt receipt = job.Execute(node);
            Console.WriteLine("Job {0}: RDPI handle {1}, completed {2}, results {3}",
                receipt.JobId,
                ((IJobServicePriviledged)jobService).GetRdpiServerHandleForSubmittedJob(receipt.JobId),
                receipt.Completed,
                CollectionUtils.ListToString(receipt.Results));
            if (receipt.Error != null)
            {
                Console.WriteLine("Error: {0}", receipt.Error);
            }
        }
    }
}
