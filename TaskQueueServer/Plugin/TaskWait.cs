/*
 * Sleeps in equal steps and reports the fraction done after each step.
 */
namespace TaskQueue.Plugin {

	public class TaskWait : TaskBase {
		private int step;
		private int milliseconds;

		public TaskWait(int step, int milliseconds) {
			this.step = step;
			// Each step lasts at least 20 ms; for example, a request of 5 becomes 20.
			this.milliseconds = System.Math.Max(milliseconds, 20);
		}
	
		public override void Process() {
			for(int i=0; i<this.step; i++) {
				this.Yield(this.milliseconds);
				this.FireProgress((i+1.0)/this.step);
			}
		}
	}

	public class AtomicWait : TaskWait {
		public AtomicWait() : base(1, 100) {
		}
	}
}
