/*
 * Builds named particle-system settings from the Effect elements of
 * Content/data/ParticleEffects.xml, loaded once in the constructor. ProcessDefinition creates one
 * ParticleSystemSettings per element and runs one Process step per child element. Each step leaves
 * its fields untouched when its element is absent. Most numbers are written in the XML as integer
 * hundredths and scaled by 0.01. Acceleration and blend names map to enums through linear lookup
 * tables. GetSettingsFor then returns the stored object by its name attribute.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Dugen;

namespace TellaNor
{
	/// <summary>
	/// Pairs the string used in the XML "type" attribute with its acceleration mode.
	/// </summary>
	struct AccelerationDef
	{
		public string name;
		public AccelerationMode value;
		
		public AccelerationDef( string name, AccelerationMode value )
		{
			this.name = name;
			this.value = value;
		}
	}
	
	struct BlendDef
	{
		public string name;
		public Blend value;
		
		public BlendDef( string name, Blend value )
		{
			this.name = name;
			this.value = value;
		}
	}

	public class ParticleSettingsFactory
	{
		private static AccelerationDef[] accelerationDefs = new AccelerationDef[] {
			new AccelerationDef( "none", AccelerationMode.None),
			new AccelerationDef( "scalar", AccelerationMode.Scalar),
			new AccelerationDef( "end", AccelerationMode.EndVelocity),
			new AccelerationDef( "vector", AccelerationMode.Vector)
		};
		
		/// <summary>
		/// Holds short aliases and the full enum names; matching uses ==, so it is case-sensitive
		/// and "one" and "One" are separate entries.
		/// </summary>
		private static BlendDef[] blendDefs = new BlendDef[] {
			new BlendDef( "one", Blend.One ),
			new BlendDef( "salpha", Blend.SourceAlpha ),
			new BlendDef( "dalpha", Blend.DestinationAlpha ),
			
			new BlendDef( "BlendFactor", Blend.BlendFactor ),
			new BlendDef( "DestinationAlpha", Blend.DestinationAlpha ),
			new BlendDef( "DestinationColor", Blend.DestinationColor ),
			new BlendDef( "InverseBlendFactor", Blend.InverseBlendFactor ),
			new BlendDef( "InverseDestinationAlpha", Blend.InverseDestinationAlpha ),
			new BlendDef( "InverseDestinationColor", Blend.InverseDestinationColor ),
			new BlendDef( "InverseSourceAlpha", Blend.InverseSourceAlpha ),
			new BlendDef( "InverseSourceColor", Blend.InverseSourceColor ),
			new BlendDef( "One", Blend.One ),
			new BlendDef( "SourceAlpha", Blend.SourceAlpha ),
			new BlendDef( "SourceAlphaSaturation", Blend.SourceAlphaSaturation ),
			new BlendDef( "SourceColor", Blend.SourceColor ),
			new BlendDef( "Zero", Blend.Zero )
		};
		
		private AccelerationMode GetModeFor( string str )
		{
			for( int i = 0; i < accelerationDefs.Length; i++ )
			{
				if( accelerationDefs[ i ].name == str )
				{
					return accelerationDefs[ i ].value;
				}
			}
			
			// An unknown type maps to None, so that element's numbers are then ignored.
			return AccelerationMode.None;
		}
		
		// Blend is complicated
		private Blend GetBlendFor( string str )
		{
			for( int i = 0; i < blendDefs.Length; i++ )
			{
				if( blendDefs[ i ].name == str )
				{
					return blendDefs[ i ].value;
				}
			}
			
			// An unrecognised blend name gives Blend.Zero rather than leaving the setting
			// unchanged.
			return Blend.Zero;
		}
		
		public ParticleSystemSettings GetSettingsFor( string name )
		{
			ParticleSystemSettings settings;
			
			if( settingsData.TryGetValue( name, out settings ) == true )
			{
				return settings;
			}
			
			// Unknown names give null, so callers must check.
			return null;
		}
		
		private void ProcessParticles( XElement definition, ParticleSystemSettings settings )
		{
			
			XElement el = definition.Element( "particles" );
			settings.MinNumParticles = XMLParser.GetIntValue( el, "min" );
			settings.MaxNumParticles = XMLParser.GetIntValue( el, "max" );
		}
		
		private void ProcessTexture( XElement definition, ParticleSystemSettings settings )
		{
			XElement el = definition.Element( "texture" );
			// The texture element and its name attribute are required; without them this throws a
			// NullReferenceException.
			settings.TextureFilename = el.Attribute( "name" ).Value;
		}
		
		private void ProcessAngle( XElement definition, ParticleSystemSettings settings )
		{
			XElement el = definition.Element( "angle" );
			
			if( el != null )
			{
				// Values are hundredths: min="157" becomes 1.57.
				settings.MinDirectionAngle = 0.01f * XMLParser.GetIntValue( el, "min" );
				settings.MaxDirectionAngle = 0.01f * XMLParser.GetIntValue( el, "max" );
			}
		}
		
		private void ProcessInitialSpeed( XElement definition, ParticleSystemSettings settings )
		{
			XElement el = definition.Element( "speed" );
			
			if( el != null )
			{
				settings.MinInitialSpeed = 0.01f * XMLParser.GetIntValue( el, "min" );
				settings.MaxInitialSpeed = 0.01f * XMLParser.GetIntValue( el, "max" );
			}
		}
		
		private void ProcessAcceleration( XElement definition, ParticleSystemSettings settings )
		{
			XElement el = definition.Element( "acceleration" );
			
			if( el != null )
			{
				// When an acceleration element is present, its type attribute is required; only
				// the attributes of the chosen mode are read.
				AccelerationMode mode = GetModeFor( el.Attribute( "type" ).Value );
				
				switch( mode )
				{
					case AccelerationMode.None:break;
				
					case AccelerationMode.Scalar:
					{
						settings.MinAccelerationScale = 0.01f * XMLParser.GetIntValue( el, "min" );
						settings.MaxAccelerationScale = 0.01f * XMLParser.GetIntValue( el, "max" );
					}
					break;
					
					case AccelerationMode.EndVelocity:
					{
						settings.EndVelocity = 0.01f * XMLParser.GetIntValue( el, "endvelocity" );
					}
					break;
					
					case AccelerationMode.Vector:
					{
						float x1 = 0.01f * XMLParser.GetIntValue( el, "minx" );
						float y1 = 0.01f * XMLParser.GetIntValue( el, "miny" );
						
						float x2 = 0.01f * XMLParser.GetIntValue( el, "maxx" );
						float y2 = 0.01f * XMLParser.GetIntValue( el, "maxy" );
						
						settings.MinAccelerationVector = new Vector2( x1, y1 );
						settings.MaxAccelerationVector = new Vector2( x2, y2 );
					}
					break;
				}
			}
		}
		
		private void ProcessSensivity( XElement definition, ParticleSystemSettings settings )
		{
			// The element must be spelled "sensivity" in the XML.
			XElement el = definition.Element( "sensivity" );
			
			if( el != null )
			{
				settings.EmitterVelocitySensitivity = 0.01f * XMLParser.GetIntValue( el, "velocity" );
			}
		}
		
		private void ProcessRotationSpeed( XElement definition, ParticleSystemSettings settings )
		{
			XElement el = definition.Element( "rotation" );
			
			if( el != null )
			{
				settings.MinRotationSpeed = 0.01f * XMLParser.GetIntValue( el, "min" );
				settings.MaxRotationSpeed = 0.01f * XMLParser.GetIntValue( el, "max" );
			}
		}
		
		private void ProcessLifetime( XElement definition, ParticleSystemSettings settings )
		{
			XElement el = definition.Element( "lifetime" );
			
			if( el != null )
			{
				settings.MinLifetime = 0.01f * XMLParser.GetIntValue( el, "min" );
				settings.MaxLifetime = 0.01f * XMLParser.GetIntValue( el, "max" );
			}
		}
		
		private void ProcessSize( XElement definition, ParticleSystemSettings settings )
		{
			XElement el = definition.Element( "size" );
			
			if( el != null )
			{
				settings.MinSize = 0.01f * XMLParser.GetIntValue( el, "min" );
				settings.MaxSize = 0.01f * XMLParser.GetIntValue( el, "max" );
			}
		}
		
		private void ProcessGravity( XElement definition, ParticleSystemSettings settings )
		{
			XElement el = definition.Element( "gravity" );
			
			if( el != null )
			{
				float x = 0.01f * XMLParser.GetIntValue( el, "x" );
				float y = 0.01f * XMLParser.GetIntValue( el, "y" );
				
				settings.Gravity = new Vector2( x, y );
			}
		}
		
		private void ProcessBlend( XElement definition, ParticleSystemSettings settings )
		{
			XElement el = definition.Element( "blend" );
			
			if( el == null )
			{
				return;
			}
			
			XAttribute a1 = el.Attribute( "source" );
			XAttribute a2 = el.Attribute( "destination" );
			
			if( a1 != null )
			{
				settings.SourceBlend = GetBlendFor( a1.Value );
			}
			
			if( a2 != null )
			{
				settings.DestinationBlend = GetBlendFor( a2.Value );
			}
		}
		
		private void ProcessColor( XElement definition, ParticleSystemSettings settings )
		{
			XElement el = definition.Element( "color" );
			
			if( el == null )
			{
				return;
			}

			// Each channel is read with 255 as the third argument; when there is no color element,
			// settings.color keeps its default.
			int r = XMLParser.GetIntValue( el, "r", 255 );
			int g = XMLParser.GetIntValue( el, "g", 255 );
			int b = XMLParser.GetIntValue( el, "b", 255 );
			int a = XMLParser.GetIntValue( el, "a", 255 );
			
			settings.color = new Color( r, g, b, a );
		}
			
		public ParticleSystemSettings ProcessDefinition( XElement definition )
		{
			
			ParticleSystemSettings settings = new ParticleSystemSettings();
			
			// The name attribute is required; it becomes the dictionary key.
			settings.name = definition.Attribute( "name" ).Value;
			
			ProcessParticles( definition, settings );
			ProcessTexture( definition, settings );
			ProcessAngle( definition, settings );
			ProcessInitialSpeed( definition, settings );
			ProcessAcceleration( definition, settings );
			ProcessSensivity( definition, settings );
			ProcessRotationSpeed( definition, settings );
			ProcessLifetime( definition, settings );
			ProcessSize( definition, settings );
			ProcessGravity( definition, settings );
			ProcessBlend( definition, settings );
			ProcessColor( definition, settings );

			return settings;
		}
		
		// load data from xml file
		public void LoadParticleSettingsData()
		{
			
			XDocument doc = XMLParser.OpenXML( "Content/data/ParticleEffects.xml" );
			
			XName tag = XName.Get( "Effect" );
			// Descendants finds Effect elements at any depth, not only under the root.
			var objects = from e in doc.Document.Descendants( tag ) select e;
			
			foreach( XElement effect in objects )
			{
				ParticleSystemSettings settings = ProcessDefinition( effect );
				
				// Dictionary.Add throws on a duplicate name, which stops loading the remaining
				// effects and escapes the constructor.
				settingsData.Add( settings.name, settings );
				
			}
		}
		
		
		private Dictionary<string, ParticleSystemSettings> settingsData = new Dictionary<string, ParticleSystemSettings>();
		
		private CultureInfo culture = new CultureInfo( "en-US" );
		
		// constructor
		public ParticleSettingsFactory () 
		{
			// Every new factory reads and parses the file again.
			LoadParticleSettingsData();
		}
	}
}
