using UnityEngine.EventSystems;

namespace Engine.Carrier
{
	//================================================================================
	// Событие переноса предметов (Engine.Carrier.Manager): перенос навёлся на приёмник.
	public interface ICarrierEnter : IEventSystemHandler
	{
		void OnCarrierEnter(CarrierEventData theEventData);
	}
	//================================================================================
}
