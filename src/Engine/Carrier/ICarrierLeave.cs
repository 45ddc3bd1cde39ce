using UnityEngine.EventSystems;

namespace Engine.Carrier
{
	//================================================================================
	// Событие переноса предметов (Engine.Carrier.Manager): перенос ушёл с приёмника.
	public interface ICarrierLeave : IEventSystemHandler
	{
		void OnCarrierLeave(CarrierEventData theEventData);
	}
	//================================================================================
}
