/*
 * Every frame, gives the material of each renderer on this object and its children the queue
 * RenderQueue.
 */
using UnityEngine;

// 调整粒子等渲染器的渲染队列，使其显示在 NGUI 界面之上
public class RenderQueueAdjust : MonoBehaviour
{
		public int RenderQueue = 3000;

		void Update()
		{
				foreach (Renderer r in GetComponentsInChildren<Renderer>())
				{
						r.material.renderQueue = RenderQueue;
				}
		}
}
