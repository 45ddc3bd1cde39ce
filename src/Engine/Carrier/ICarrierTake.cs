using UnityEngine.EventSystems;

namespace Engine.Carrier
{
	//================================================================================
	// Событие переноса предметов (Engine.Carrier.Manager): взятие предмета из источника (EventData.Take = true - согласие).
	public interface ICarrierTake : IEventSystemHandler
	{
		void OnCarrierTake(CarrierEventData theEventData);
	}
	//================================================================================
}
