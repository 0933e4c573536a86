/*
 * Emits a noise on demand. Awake builds a noise command once from this transform, the radius and
 * the layers, and MakeNoize executes it.
 */
using Core.Commands;
using UnityEngine;

namespace Core.Noize
{
public class Noizer : MonoBehaviour
{
    [SerializeField]
    private float _radius = 5;
    [SerializeField]
    private LayerMask _layers;

    private ICommand _noizeCommand;

    private void Awake()
    {
        _noizeCommand = CmdNoize.Get(transform, _radius, _layers);
    }

    public void MakeNoize()
    {
        _noizeCommand.Execute();
    }
}
}
