/*
 * Exposes one shared CouponHTTPHandler_Clone through NetSingleton, whose private constructor
 * blocks direct creation.
 */
using JsonFx.Json;
using UnityEngine;
using Protocol = SFS.Protocol;

namespace MELNERIO
{
	public class CouponHTTPHandler : NetSingleton<CouponHTTPHandler_Clone>
	{
		private CouponHTTPHandler() { }
	}
}
