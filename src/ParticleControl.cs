/*
 * Times a legacy particle emitter through three states. Start waits StartDelayTime seconds with
 * emission off, Emitting runs for EmitTime seconds, and Finish does nothing more. Generate
 * instantiates a prefab from Resources and attaches this component; Emit begins the effect, and
 * Stop or the timer ends it. After Stop, the object is destroyed DestoryDelay seconds later when
 * IsAutoDestroy is set.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleEmitter))]
public class ParticleControl : MonoBehaviour
{
		public enum ParticleState {
			ParticleStateStart,
			ParticleStateEmitting,
			ParticleStateFinish,
		}

		public float StartDelayTime;
		public float EmitTime;
		public float DestoryDelay = 2.0f;
		public bool IsAutoDestroy = true;

		protected float mCurrentDelayTime;
		protected float mCurrentEmitTime;
		protected ParticleEmitter mEmiter;
		protected ParticleState mState;

		public static ParticleControl Generate(GameObject parent, Vector3 offset, string particleName)
		{

				// Loads "Particles/<name>/<name>". The instance is parented, reset to unit scale
				// and identity rotation, placed at offset and given the parent's layer.
				GameObject effectObj = Instantiate(Resources.Load("Particles/" + particleName + "/" + particleName)) as GameObject;
				effectObj.transform.parent = parent.transform;
				effectObj.transform.localScale = Vector3.one;
				effectObj.transform.localRotation = Quaternion.identity;
				effectObj.transform.localPosition = offset;
				effectObj.layer = parent.layer;

				ParticleControl cs = effectObj.GetComponent<ParticleControl> ();
				if( cs == null )
				{
						cs = effectObj.AddComponent<ParticleControl>();
				}

				return cs;
		}


		// Use this for initialization
		void Awake()
		{
				mCurrentDelayTime = 0f;
				mCurrentEmitTime = 0f;

				mEmiter = GetComponent<ParticleEmitter>();
				// Emission stays off until a delay completes or Emit(duration) is called. With
				// StartDelayTime left at 0, the first Update already switches emission on.
				mEmiter.emit = false;
				mState = ParticleState.ParticleStateStart;
		}

		/// <summary>
		///  不延迟粒子
		/// </summary>
		public void Emit(float duration)
		{
				mCurrentEmitTime = 0f;

				EmitTime = duration;
				mEmiter.emit = true;

				mState = ParticleState.ParticleStateEmitting;
		}

		/// <summary>
		/// This does not switch emission on. Update does that once the delay has elapsed and keeps
		/// emission off while waiting.
		/// </summary>
		public void Emit(float delay, float duration)
		{
				mCurrentEmitTime = 0f;
				
				EmitTime = duration;
				StartDelayTime = delay;
				mCurrentDelayTime = 0f;
				
				mState = ParticleState.ParticleStateStart;
		}

		public void Stop()
		{
				mState = ParticleState.ParticleStateFinish;
				mEmiter.emit = false;

				if(IsAutoDestroy)
				    GameObject.Destroy(gameObject, DestoryDelay);
		}
	
		// Update is called once per frame
		void Update()
		{
				switch (mState) {
						case ParticleState.ParticleStateStart:
								if (mCurrentDelayTime < StartDelayTime) {
										mCurrentDelayTime += Time.deltaTime;
										mEmiter.emit = false;
								} else {
										mEmiter.emit = true;
										mState = ParticleState.ParticleStateEmitting;
								}
								break;
						case ParticleState.ParticleStateEmitting:
								// An EmitTime under 0.01 means emitting until Stop is called.
								// Example: Emit(0.5f, 2f) waits about 0.5 s, emits for about 2 s,
								// then calls Stop, which destroys the object DestoryDelay seconds
								// later.
								if (EmitTime < 0.01f) {
										//不停息
								} else {
										if (mCurrentEmitTime < EmitTime) {
												mCurrentEmitTime += Time.deltaTime;
										} else {
												Stop();
										}
								}
								break;
						default:
								break;
				}

		}
}
