[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Talrotro.OfficeTools.MediaLibrary.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Threading;

    // A user-interface thread for the tests: Send runs at once, Post queues until Run.
    public class PostQueue : SynchronizationContext
    {
        private readonly Queue<Action> _posted = new Queue<Action>();

        public override void Post(SendOrPostCallback d, object state)
        {
            // Posted callbacks keep their state and run in first-in, first-out order when Run is
            // called.
            this._posted.Enqueue(() => d(state));
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            d(state);
        }

        // Builds view models on this thread, as the user-interface thread would.
        public T Build<T>(Func<T> create)
        {
            var previous = Current;
            SetSynchronizationContext(this);
            try
            {
                return create();
            }
            finally
            {
                // The previous context is restored even if create throws, so the queue never stays
                // current after a build.
                SetSynchronizationContext(previous);
            }
        }

        // Runs the posted work; returns how many callbacks failed for want of WPF's PresentationCore, which Mono lacks.
        public int Run()
        {
            // Run goes through Build, so callbacks see this queue as current and anything they
            // post comes back here.
            return this.Build(() =>
            {
                var wantOfWpf = 0;
                // The loop runs until the queue is empty, so work posted during Run also runs in
                // the same call.
                while (this._posted.Count > 0)
                {
                    try
                    {
                        this._posted.Dequeue()();
                    }
                    catch (FileNotFoundException)
                    {
                        wantOfWpf++;
                    }
                }

                return wantOfWpf;
            });
        }
    }
}
