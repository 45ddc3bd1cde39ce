using UnityEngine.EventSystems;

namespace Engine.Carrier
{
	//================================================================================
	// Событие переноса предметов (Engine.Carrier.Manager): предмет (PortionSize штук) кладётся в приёмник.
	public interface ICarrierDrop : IEventSystemHandler
	{
		void OnCarrierDrop(CarrierEventData theEventData);
	}
	//================================================================================
}
