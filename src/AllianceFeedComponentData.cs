/*
 * Holds one alliance log entry: its type, parameter list, time string and optional position.
 */
using System.Collections;

public class AllianceFeedComponentData : IComponentData {
        public string type;
        public ArrayList data;
        public string time;
        public Hashtable pos;
}
