/*
 * Callback signatures for raw response text, parsed HTTP responses and string-valued UI events.
 */
using UnityEngine;
public delegate void OnRawResponse(string responseString);
public delegate void OnResponse(HTTPResponse res);
public delegate void OnUIEvent(params string[] Values);
