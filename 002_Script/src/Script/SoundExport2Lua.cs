/*
 * Exposes the game's AudioPlayer to Lua. Scripts can play, stop, pause and resume sounds by audio
 * type, load and release sound banks by name, lower and restore volume, play area audio tied to a
 * GameObject, and turn sound effects or music on or off. Each function reads its arguments from
 * the Lua stack, casts numeric types to AUDIO_TYPE, calls the shared AudioPlayer.Instance(), and
 * returns no values. Most entries wrap their work in try/catch and report failures through
 * throwError.
 */
using System;
using LuaInterface;
using UnityEngine;
using VALSANEX;
using VALSANEX.Logic;
using Common;

namespace Script
{
	static class SoundExport2Lua
	{
		static private LuaCSFunction PlaySound_s = null;
		static private LuaCSFunction StopSound_s = null;		
		static private LuaCSFunction ResumeSound_s = null;		
		static private LuaCSFunction LoadSound_s = null;		
		static private LuaCSFunction ReleaseSound_s= null;	
		static private LuaCSFunction RevertAudioVolume_s= null;	
		static private LuaCSFunction ReduceAudioVolume_s= null;
		static private LuaCSFunction InitAreaAudio_s= null;
		static private LuaCSFunction PlayAreaAudio_s= null;
		static private LuaCSFunction StopAreaAudio_s= null;
		static private LuaCSFunction PauseSound_s= null;
		static private LuaCSFunction UnPauseSound_s= null;
        static private LuaCSFunction EnableSound_s = null;
        static private LuaCSFunction EnableMusic_s = null;

        /// <summary>
        /// Arguments are audio type number, sound name and loop flag. Volume is always passed as 1.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int PlaySound(IntPtr L)
        {
            ObjectTranslator o = ObjectTranslator.FromState(L);
            try
            {
            int audioType;
            // The int is cast to AUDIO_TYPE without a range check, so any number reaches
            // AudioPlayer as an enum value.
            o.GetByType<int>(L, 1, out audioType);
            string name;
            o.GetByType<string>(L, 2, out name); 
            
            bool isLoop;
            o.GetByType<bool>(L, 3, out isLoop);    

			// A nil name skips playback without raising an error.
			if(name != null) {
            	AudioPlayer.Instance().Play((AUDIO_TYPE)audioType, name, isLoop, 1f);	
			}
            return 0;
            }
            catch(Exception e)	
			{
			 	// throwError reports the exception to the Lua caller. The return after it keeps
			 	// the method's int signature complete.
			 	o.throwError(L, e);
                return 0;
            }
		}
		
        /// <summary>
        /// Takes only the audio type; no sound name is read.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int StopSound(IntPtr L)
        {
            ObjectTranslator o = ObjectTranslator.FromState(L);
            try 
            {
            int audioType;
            o.GetByType<int>(L, 1, out audioType);         
            AudioPlayer.Instance().Stop((AUDIO_TYPE)audioType);                    
            return 0;         
            }
            catch(Exception e)	
			{
			 	o.throwError(L, e);
                return 0;
            }
		}

        /// <summary>
        /// Resume and UnPause are separate AudioPlayer calls. This one takes just the audio type.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int ResumeSound(IntPtr L)
        {
		    ObjectTranslator o = ObjectTranslator.FromState(L);
			try 
            {
            int audioType;
            o.GetByType<int>(L, 1, out audioType);         
			AudioPlayer.Instance().Resume((AUDIO_TYPE)audioType);                    
            return 0;                  
			}
            catch(Exception e)	
			{
				 o.throwError(L, e);
                return 0;
            }
		}
		
        /// <summary>
        /// Takes a bank name. LoadSound and ReleaseSound both key on that name string.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int LoadSound(IntPtr L)
        {
            ObjectTranslator o = ObjectTranslator.FromState(L);
			try 
            {
            string strBankName;
            o.GetByType<string>(L, 1, out strBankName);  
			AudioPlayer.Instance().Load(strBankName);                   
            return 0;                  
			}
            catch(Exception e)	
			{
				 o.throwError(L, e);
                return 0;
            }
		}
		
        /// <summary>
        /// Release is keyed by the bank name string read at position 1.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int ReleaseSound(IntPtr L)
        {
            ObjectTranslator o = ObjectTranslator.FromState(L);
			try 
            {
            string strBankName;
            o.GetByType<string>(L, 1, out strBankName);    
			AudioPlayer.Instance().Release(strBankName);		         
            return 0;                  
			}
            catch(Exception e)	
			{
				 o.throwError(L, e);
                return 0;
            }
		}
		
		/// <summary>
		/// Arguments are the audio type, then a float volume that is passed unchanged to
		/// AudioPlayer.
		/// </summary>
		[MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int ReduceAudioVolume(IntPtr L)
        {
            ObjectTranslator o = ObjectTranslator.FromState(L);
			try 
            {
			 int audio_type;
            o.GetByType<int>(L, 1, out audio_type);      
            float volume;
            o.GetByType<float>(L, 2, out volume);                                                                   
			AudioPlayer.Instance().ReduceAudioVolume((AUDIO_TYPE)audio_type,volume);    
            return 0;                  
			}
            catch(Exception e)	
			{
				 o.throwError(L, e);
                return 0;
            }
		}
		
        /// <summary>
        /// Takes no Lua arguments and names no specific audio type.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int RevertAudioVolume(IntPtr L)
        {
            ObjectTranslator o = ObjectTranslator.FromState(L);
			try
			{
			AudioPlayer.Instance().RevertAudioVolume();    
            return 0;  
			}
            catch(Exception e)	
			{
				 o.throwError(L, e);
                return 0;
            }
		}

        /// <summary>
        /// Arguments are the GameObject the audio belongs to, an int id, the sound name and a loop
        /// flag. Unlike PlaySound, this function does not filter out a nil name.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int PlayAreaAudio(IntPtr L)
        {
            ObjectTranslator o = ObjectTranslator.FromState(L);
			try
			{			 
            GameObject go;
            o.GetByType<GameObject>(L, 1, out go);                          
            int id;
            o.GetByType<int>(L, 2, out id);      
            string name;
            o.GetByType<string>(L, 3, out name);                          
			bool bIsLoop;
            o.GetByType<bool>(L, 4, out bIsLoop);      
			
			AudioPlayer.Instance().PlayAreaAudio(go,id,name,bIsLoop);     
            return 0;   
			}
            catch(Exception e)	
			{
				 o.throwError(L, e);
                return 0;
            }		
		}
		
        /// <summary>
        /// Takes the GameObject and id, the same pair PlayAreaAudio reads at positions 1 and 2, but
        /// no name.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int StopAreaAudio(IntPtr L)
        {
            ObjectTranslator o = ObjectTranslator.FromState(L);
			try
			{ 
            GameObject go;
            o.GetByType<GameObject>(L, 1, out go);                          
            int id;
            o.GetByType<int>(L, 2, out id);                                                                          
			AudioPlayer.Instance().StopAreaAudio(go,id);     
            return 0;  
			}
            catch(Exception e)	
			{
				 o.throwError(L, e);
                return 0;
            }			
		}
		
        /// <summary>
        /// Takes no Lua arguments; all setup is left to AudioPlayer.InitAreaAudio.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int InitAreaAudio(IntPtr L)
        {
            ObjectTranslator o = ObjectTranslator.FromState(L);
			try
			{ 
			AudioPlayer.Instance().InitAreaAudio();     
            return 0;        
			}
            catch(Exception e)	
			{
				 o.throwError(L, e);
                return 0;
            }	
		}
		
        /// <summary>
        /// Pause and UnPause both take the audio type as their only argument.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int PauseSound(IntPtr L)
        {
            ObjectTranslator o = ObjectTranslator.FromState(L);
			try
			{
            int iSoundType;
            o.GetByType<int>(L, 1, out iSoundType); 
			AudioPlayer.Instance().Pause((AUDIO_TYPE)iSoundType);     
            return 0;        
			}
            catch(Exception e)	
			{
				 o.throwError(L, e);
                return 0;
            }			
		}
		
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int UnPauseSound(IntPtr L)
        {
            ObjectTranslator o = ObjectTranslator.FromState(L);
			try
			{
            int iSoundType;
            o.GetByType<int>(L, 1, out iSoundType); 			
			AudioPlayer.Instance().UnPause((AUDIO_TYPE)iSoundType);     
            return 0;        
			}
            catch(Exception e)	
			{
				 o.throwError(L, e);
                return 0;
            }				
		}
        /// <summary>
        /// Reads a Lua boolean. Unlike most entries here, it has no try/catch, so an exception from
        /// AudioPlayer is not routed through throwError.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int EnableSound(IntPtr L)
        {
            ObjectTranslator o = ObjectTranslator.FromState(L);
            bool bEnable;
            o.GetByType<bool>(L, 1, out bEnable);
            AudioPlayer.Instance().EnableSound(bEnable);
            return 0;
        }
        /// <summary>
        /// Follows the same pattern as EnableSound but for music, and likewise has no try/catch.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int EnableMusic(IntPtr L)
        {
            ObjectTranslator o = ObjectTranslator.FromState(L);
            bool bEnable;
            o.GetByType<bool>(L, 1, out bEnable);
            AudioPlayer.Instance().EnableMusic(bEnable);
            return 0;
        }

		/// <summary>
		/// Adds the fourteen audio functions to the table on top of the Lua stack.
		/// </summary>
		public static void Reg(IntPtr L)
        {
            LuaStatic.addMember(L, PlaySound);
            LuaStatic.addMember(L, StopSound);
            LuaStatic.addMember(L, ResumeSound);
            LuaStatic.addMember(L, LoadSound);
            LuaStatic.addMember(L, ReleaseSound);
			LuaStatic.addMember(L,RevertAudioVolume);
			LuaStatic.addMember(L,ReduceAudioVolume);
            LuaStatic.addMember(L, InitAreaAudio);
			LuaStatic.addMember(L,PlayAreaAudio);
			LuaStatic.addMember(L,StopAreaAudio);
			LuaStatic.addMember(L,PauseSound);
			LuaStatic.addMember(L,UnPauseSound);
            LuaStatic.addMember(L, EnableSound);
            LuaStatic.addMember(L, EnableMusic);
		}
	}
}
