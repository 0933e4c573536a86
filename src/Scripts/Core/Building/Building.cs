using System.Collections.Generic;
using System.Linq;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using UnityEngine;

namespace Core.Building
{
    /// <summary>
    /// Корень постройки (плота): ставит сохранённые части на место и пересчитывает прочность всех её частей.
    /// </summary>
    public class Building : MonoBehaviour
    {
        /// <summary>
        /// Часть, которую ставит режим строительства (следующий уровень призрака PreFloor).
        /// </summary>
        private const string PiecePath = "Building/Floor";

        /// <summary>
        /// Ставит обратно части, сохранённые в BuildModule, которых нет в сцене: каждую на её родителя (родитель раньше
        /// детей), на её место, с её прочностью и уровнем. Это не новые постройки: обучение о них не узнаёт.
        /// </summary>
        private void Start()
        {
            var pieces = GetComponentsInChildren<Stability>().Where(s => !s.GetIsPreBuild()).ToDictionary(s => s.GetBuildID(), s => s.transform);
            pieces[-1] = transform;
            var saved = UnitySharedLogic.Instance.SharedLogic.Get<BuildModule>().GetContainers()
                .Where(c => !pieces.ContainsKey(c.BuildID)).ToList();
            var onTutorBuild = BuildUnit.OnTutorBuild;
            BuildUnit.OnTutorBuild = () => { };

            BuildContainer next;
            while ((next = saved.FirstOrDefault(c => pieces.ContainsKey(c.BuildParentID))) != null)
            {
                saved.Remove(next);
                var piece = Instantiate(Resources.Load<GameObject>(PiecePath), pieces[next.BuildParentID]);
                piece.transform.localPosition = new Vector3(next.LocalPositionX, next.LocalPositionY, next.LocalPositionZ);
                piece.transform.localEulerAngles = new Vector3(next.LocalRotationX, next.LocalRotationY, next.LocalRotationZ);
                var stability = piece.GetComponent<Stability>();
                stability.SetBuildID(next.BuildID);
                stability.SetStability(next.Stability);
                var buildUnit = piece.GetComponent<BuildUnit>();
                while (buildUnit.GetLevel() < next.Level)
                {
                    buildUnit.Build();
                }

                pieces[next.BuildID] = piece.transform;
            }

            BuildUnit.OnTutorBuild = onTutorBuild;
        }

        /// <summary>
        /// Сначала пересчитывает прочность всех частей, затем разрушает слишком слабые.
        /// </summary>
        public void CalcStability()
        {
            var stabilities = GetComponentsInChildren<Stability>();

            foreach (var stability in stabilities)
            {
                stability.CalculateStability(false);
            }

            foreach (var stability in stabilities)
            {
                stability.DestroyIfLowStability();
            }
        }
    }
}
