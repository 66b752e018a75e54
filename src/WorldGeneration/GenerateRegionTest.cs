/*
 * A component whose Start calls BSonTest, a method with an empty body; Update is empty as well.
 */
using UnityEngine;

namespace WorldGeneration {
	public class GenerateRegionTest : MonoBehaviour {
		
		private GameWorld gameWorld;

		// Use this for initialization
		void Start () {
			BSonTest();
		}
		
		
		
		// Update is called once per frame
		void Update () {

			
		}
		
		private void BSonTest(){
			
		
		}	
		
	}
	
}
