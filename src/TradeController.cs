/*
 * Assigns trade nodes to players. Node 0 always belongs to the local player, and nodes from index
 * 1 go to remote players in join order. A node's owner is cleared when that player leaves, and
 * network updates fill each node with an item id, quantity and cost.
 */
using UnityEngine;

public class TradeController : MonoBehaviour
{
	public TradeNode[] nodes;

    public void PlayerJoin(PhotonPlayer player) {
		if (player.isLocal) {
			nodes [0].SetOwner (player);
		}
		else
		for (int i = 1; i < nodes.Length; i++) {
			if (nodes [i].Owner == null) {
				nodes [i].SetOwner (player);
				nodes [i].LoadItemContent ();
				break;
			}
		}
	}

	public void Clear() {
		for (int i = 1; i < nodes.Length; i++) {
			nodes[i].SetOwner (null);
		}
	}

	public void FindAndClear(PhotonPlayer player) {
		for (int i = 1; i < nodes.Length; i++) {
			if (nodes[i].Owner == player) {
				// Id -1 with zero quantity and cost empties the node's item but keeps its owner.
				nodes[i].LoadNetworkItem(-1, 0, 0);
				break;
			}
        }
	}

	/// <summary>
	/// qty is passed to LoadNetworkItem before cost, the reverse of this method's parameter order.
	/// </summary>
	public void FindAndLoad(PhotonPlayer player, int id, int cost, int qty) {
		for (int i = 1; i < nodes.Length; i++) {
			if (nodes[i].Owner == player) {
				nodes[i].LoadNetworkItem(id, qty, cost);
				break;
			}
		}
	}

	public void PlayerLeft(PhotonPlayer player) {
		if (player.isLocal)
			return;

		for (int i = 1; i < nodes.Length; i++) {
			if (nodes [i].Owner == player) {
				nodes [i].SetOwner (null);
				break;
			}
		}
	}
}
