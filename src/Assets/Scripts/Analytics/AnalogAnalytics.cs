using System.Collections.Generic;
using Velrilix.Library.Analog.Events.Base;

/*
 * The game's analytics service (Analog): each event goes out with the context of the moment (the player's level,
 * currencies, sign-in and so on) to the environment's Analog endpoint. No address is contacted here: the events
 * wait in the queue, the oldest dropped beyond its size, as they would with no network.
 */
public class AnalogAnalytics {
	private const int MAX_QUEUED_EVENTS = 1000;

	private static AnalogAnalytics instance;

	public static AnalogAnalytics Instance {
		get { return instance ?? (instance = new AnalogAnalytics()); }
	}

	private string apiKey;
	private string endpoint;
	private Dictionary<string, object> context = new Dictionary<string, object>();
	private readonly Queue<BaseEvent> queue = new Queue<BaseEvent>();

	public void Init(Model.Environment environment) {
		apiKey = environment.AnalogApiKey;
		endpoint = environment.AnalogEndpoint;
	}

	public void UpdateEventContext(Dictionary<string, object> eventContext) {
		context = new Dictionary<string, object>(eventContext);
	}

	public void Send(BaseEvent analogEvent) {
		if (endpoint == null || apiKey == null) {
			return;
		}
		foreach (KeyValuePair<string, object> entry in context) {
			if (!analogEvent.Data.ContainsKey(entry.Key)) {
				analogEvent.AddEventData(entry.Key, entry.Value);
			}
		}
		queue.Enqueue(analogEvent);
		if (queue.Count > MAX_QUEUED_EVENTS) {
			queue.Dequeue();
		}
	}
}
