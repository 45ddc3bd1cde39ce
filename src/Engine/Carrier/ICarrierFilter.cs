using UnityEngine.EventSystems;

namespace Engine.Carrier
{
	//================================================================================
	// Событие переноса предметов (Engine.Carrier.Manager): проверка приёмника: можно ли положить (Drop), добавить (Append) или обменять (Swap).
	public interface ICarrierFilter : IEventSystemHandler
	{
		void OnCarrierFilter(CarrierEventData theEventData);
	}
	//================================================================================
}
