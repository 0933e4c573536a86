using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;
using SharedLogic.ConcreteSharedLogic.src.Items;
using UnityEngine;

namespace Core.Building
{
    /// <summary>
    /// Режим расстановки мебели: призрак мебели из инвентаря игрока (Resources/Furnitures/id);
    /// по кнопке "Build" на верном месте мебель ставится, берётся из инвентаря, и расстановка сохраняется (FurnSaver).
    /// </summary>
    public class FurnManager : MonoBehaviour
    {
        private GameObject _furnObj;
        private FurnUnit _furnUnit;

        private PlayerInventoryModule _inventory => UnitySharedLogic.Instance.SharedLogic.Get<PlayerInventoryModule>();

        /// <summary>
        /// Показывает призрак первой мебели, которая есть у игрока.
        /// </summary>
        public void SetStartBuild()
        {
            RemoveAll();

            foreach (var item in Definitions.GetAll<FurnituresItems>())
            {
                if (_inventory.Count(item.Id) > 0)
                {
                    SetBuild(item.Id);
                    return;
                }
            }
        }

        /// <summary>
        /// Показывает призрак выбранной в списке мебели, если она есть у игрока.
        /// </summary>
        public void SetBuild(string id)
        {
            RemoveAll();
            if (_inventory.Count(id) <= 0)
            {
                return;
            }

            _furnObj = Instantiate(Resources.Load<GameObject>("Furnitures/" + id), transform);
            _furnUnit = _furnObj.GetComponentInChildren<FurnUnit>(true);
            _furnUnit.SetID(id);
        }

        /// <summary>
        /// Убирает призрак мебели.
        /// </summary>
        public void RemoveAll()
        {
            if (_furnObj != null)
            {
                Destroy(_furnObj);
            }

            _furnObj = null;
            _furnUnit = null;
        }

        private void Update()
        {
            if (_furnUnit == null || !_furnUnit.GetCorrect())
            {
                return;
            }

            if (!CustomInput.CustomButton.AllButtons1["Build"].GetButtonUp())
            {
                return;
            }

            var item = Definitions.Get<FurnituresItems>(_furnUnit.GetID());
            _inventory.Remove(item.Id, 1);

            _furnObj.transform.SetParent(null, true);
            _furnUnit.enabled = false;
            _furnUnit.Build(item);

            _furnObj = null;
            _furnUnit = null;
            FindObjectOfType<FurnSaver>().Save();
            SetStartBuild();
        }
    }
}
