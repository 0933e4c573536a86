/*
 * Emits noise every frame while the character is moving. The noise command is built once in Awake,
 * and LateUpdate executes it on every frame except those where MoveStyleManager reports
 * MoveStyle.None.
 */
using Core.Character;
using Core.Commands;
using UnityEngine;

namespace Core.Noize
{
[RequireComponent(typeof(MoveStyleManager))]
public class StepNoizer : MonoBehaviour
{
    [SerializeField]
    private float _radius = 15;
    [SerializeField]
    private LayerMask _layers;

    private ICommand _noizeCmd;
    private MoveStyleManager _moveStyleManager;

    private void Awake()
    {
        _noizeCmd = CmdNoize.Get(transform, _radius, _layers);
    }

    private void Start()
    {
        _moveStyleManager = GetComponent<MoveStyleManager>();
    }

    private void LateUpdate()
    {
        if (_moveStyleManager.GetMoveStyle() == MoveStyle.None)
            return;
        
        _noizeCmd.Execute(); 
    }
}
}
