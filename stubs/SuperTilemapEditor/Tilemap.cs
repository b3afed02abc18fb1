// Stand-in for Super Tilemap Editor's Tilemap (CreativeSpore.SuperTilemapEditor): the game only names it.
using UnityEngine;

namespace CreativeSpore.SuperTilemapEditor
{
    public class Tilemap : MonoBehaviour
    {
    }
}
