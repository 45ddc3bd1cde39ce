using UnityEngine.EventSystems;

namespace Engine.Carrier
{
	//================================================================================
	// Событие переноса предметов (Engine.Carrier.Manager): отмена переноса: предмет возвращается в источник.
	public interface ICarrierCancel : IEventSystemHandler
	{
		void OnCarrierCancel(CarrierEventData theEventData);
	}
	//================================================================================
}
