/*
 * Wraps a RequestCollection so that requests can be added one at a time and processed together.
 * Their replies are concatenated in the order they were added.
 */
namespace TaskQueue.Requests
{
	public class Requests : IRequest
	{
		private RequestCollection items = new RequestCollection();
		public RequestCollection Items
		{
			get { return items; }
			set { items = value; }
		}

		#region IRequest Members

		public string Process(string message)
		{
			return items.Process(message);
		}

		#endregion

		public void Add(IRequest req)
		{
			// Null requests are dropped, so none enters the collection through this method.
			if (req == null) return;
			Items.Add(req);
		}
	}
}
