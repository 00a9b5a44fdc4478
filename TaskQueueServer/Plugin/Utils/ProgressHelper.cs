namespace TaskQueue.Plugin.Utils {
	using System;
	using TaskQueue.Interface.Plugins;
	
	//We've introduced the progress helper to avoid spamming the service end the network with progress too often
	public class ProgressHelper
	{

		//Send event only when progress change above this trigger
		//We'll notify on increments of 0.5%
		const double PROGRESS_CHANGE_THRESHOLD = 0.005f;

		/// <summary>
		/// Starts at 1 so no event fires before Reset is called or a value of 0 or below comes in.
		/// </summary>
		private double dLastProgress = 1 ; 
		private double dProgressStep = PROGRESS_CHANGE_THRESHOLD ; 

		//Important part of the code!!! all our events should be generated after the initial start of the task.. 
		public ProgressHelper()
		{
		}
				
		//Start sending events from 0 .. on next events
		public bool Reset(){
			dLastProgress = 0 ; 
			return true ; 
		}


		//Check if we need to fireProgress..
		public bool ShowProgress(double progress){
			bool bResult = false;

			//If we went back to 0 or negative.. start again
			//If the change is major enough to trigger an event
			//If we reached the end
			
			if (progress <= 0)
			{
				bResult = Reset();
			}

			if (bResult == false)
			{
				if (Math.Abs(progress-dLastProgress) >= dProgressStep)
				{
					bResult = true; 
				}
			}

			if (bResult == false)
			{
				if (progress >= 1.0)
				{
					bResult = true ; 
				}	
			}
			

			if (bResult)
			{
				dLastProgress = progress;
			}

			return bResult;
		}
	}
}
