/*
 * Decodes raw database data with an update time, returning success, and exposes a numeric ID.
 */
using UnityEngine;

public interface IDBDataDecoder {
	bool Decode(object orgData, long updateTime);
	long ID { get; }
}
