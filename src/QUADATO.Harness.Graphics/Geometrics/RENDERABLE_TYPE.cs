namespace QUADATO.Harness.Graphics.Geometrics
{
	/// <summary>
	/// Defines the renderable type.
	/// </summary>
	public enum RENDERABLE_TYPE
	{
		/// <summary>
		/// Not used.
		/// </summary>
		None,
		/// <summary>
		/// All 2D annotations (note - Legacy).
		/// </summary>
		r2_annotation,
		/// <summary>
		/// All 2D background elements (image - Legacy).
		/// </summary>
		r2_background,
		/// <summary>
		/// The 2D circle.
		/// </summary>
		r2_circle,
		/// <summary>
		/// The 2D circle arc. 
		/// </summary>
		r2_circulararc,
		/// <summary>
		/// The 2D connection point.
		/// </summary>
		r2_connpt,
		/// <summary>
		/// The 2D annotation.
		/// </summary>
		r2_dimension,
		/// <summary>
		/// The 2D ellipse.
		/// </summary>
		r2_ellipse,
		/// <summary>
		/// The 2D elliptical arc.
		/// </summary>
		r2_ellipticalarc,
		/// <summary>
		/// The 2D global grid.
		/// </summary>
		r2_globalgrid,
		/// <summary>
		/// The 2D grid.
		/// </summary>
		r2_grid,
		/// <summary>
		/// The 2D grouping element. 
		/// </summary>
		r2_group,
		/// <summary>
		/// The 2D symbol.
		/// </summary>
		r2_isym,
		/// <summary>
		/// The 2D sub symbol.
		/// </summary>
		r2_isubsym,
		/// <summary>
		/// The 2D subsymbol annotation.
		/// </summary>
		r2_isubsymtxt,
		/// <summary>
		/// The 2D subsmobol dimension.
		/// </summary>
		r2_isubsymdim,
		/// <summary>
		/// The 2D line segment.
		/// </summary>
		r2_line,
		/// <summary>
		/// The 2D point.
		/// </summary>
		r2_point,
		/// <summary>
		/// The 2D polygon.
		/// </summary>
		r2_polygon,
		/// <summary>
		/// The 2D polyline.
		/// </summary>
		r2_polyline,
		/// <summary>
		/// The 2D rectangle.
		/// </summary>
		r2_rect,
		/// <summary>
		/// The 2D line (spline) curve.
		/// </summary>
		r2_curve,
		/// <summary>
		/// The 2D complete table.
		/// </summary>
		r2_table,
		/// <summary>
		/// The 2D table border.
		/// </summary>
		r2_tableborder,
		/// <summary>
		/// The 2D table inner lines.
		/// </summary>
		r2_tableinnerlines,
		/// <summary>
		/// The 2D table header.
		/// </summary>
		r2_tableheader,
		/// <summary>
		/// The 2D table inner text.
		/// </summary>
		r2_tableinnertext,
		/// <summary>
		/// The 2D table caption.
		/// </summary>
		r2_tablecaption,
		/// <summary>
		/// The 2D table note.
		/// </summary>
		r2_tablenote,
		/// <summary>
		/// The 2D txt.
		/// </summary>
		r2_txt,
		/// <summary>
		/// The 3D label.
		/// </summary>
		r3_label,
		/// <summary>
		/// The 3D assembly (old version - DEPRECATED IN 2.0.1).
		/// </summary>
		r3d_asm,
		/// <summary>
		/// The 3D assembly (old version - DEPRECATED IN 2.0.1).
		/// </summary>
		r3d_asmng,
		/// <summary>
		/// The 3D plane.
		/// </summary>
		r3_plane,
		/// <summary>
		/// The 3D box.
		/// </summary>
		r3_box,
		/// <summary>
		/// The 3D cone.
		/// </summary>
		r3_cone,
		/// <summary>
		/// The 3D G-ROM pin.
		/// </summary>
		r3_grompin,
		/// <summary>
		/// The 3D assembly.
		/// </summary>
		r3_assembly,
		/// <summary>
		/// The 3D part.
		/// </summary>
		r3_part,
		/// <summary>
		/// The 3D container.
		/// </summary>
		r3_container,
		/// <summary>
		/// The 3D nail connection part.
		/// </summary>
		r3_ncp,
		/// <summary>
		/// The 3D occupied part.
		/// </summary>
		r3_ocp,
		/// <summary>
		/// The 3D filler part.
		/// </summary>
		r3_fp,
		/// <summary>
		/// The 3D extension pat.
		/// </summary>
		r3_ep,
		/// <summary>
		/// The 3D extension point compartment.
		/// </summary>
		r3_epl,
		/// <summary>
		/// The 3D nail connection part layout.
		/// </summary>
		r3_ncpl,
		/// <summary>
		/// The 3D coordination point.
		/// </summary>
		r3_coordpt,
		/// <summary>
		/// The 3D cylinder.
		/// </summary>
		r3_cylinder,
		/// <summary>
		/// The 3D empty.
		/// </summary>
		r3_empty,
		/// <summary>
		/// Not used.
		/// </summary>
		r_f_rend,
		/// <summary>
		/// Not used.
		/// </summary>
		r_f_group,
		/// <summary>
		/// Not used.
		/// </summary>
		r_f_entity,
		/// <summary>
		/// Not used.
		/// </summary>
		r_f_shell,
		/// <summary>
		/// The 3D filler path.
		/// </summary>
		r3_fpath,
		/// <summary>
		/// The 3D grid.
		/// </summary>
		r3_grid,
		/// <summary>
		/// The 3D group.
		/// </summary>
		r3_group,
		/// <summary>
		/// The 3D leading path.
		/// </summary>
		r3_leadingpath,
		/// <summary>
		/// The 3D line segment.
		/// </summary>
		r3_line,
		/// <summary>
		/// The 3D mesh.
		/// </summary>
		r3_mesh,
		/// <summary>
		/// The 3D protruding pin of the part.
		/// </summary>
		r3_pin,
		/// <summary>
		/// The 3D linear guideline for pins.
		/// </summary>
		r3pinlist,
		/// <summary>
		/// The 3D bundle path.
		/// </summary>
		r3_pcbc,
		/// <summary>
		/// The 3D path contour instance.
		/// </summary>
		r3_pci,
		/// <summary>
		/// The 3D path contour.
		/// </summary>
		r3_pcm,
		/// <summary>
		/// The 3D protrusion.
		/// </summary>
		r3_protr,
		/// <summary>
		/// The 3D rectangular grid.
		/// </summary>
		r3_rgrid,
		/// <summary>
		/// The 3D revolution protrusion.
		/// </summary>
		r3_revprotr,
		/// <summary>
		/// The 3D open shell.
		/// </summary>
		r3_oshell,
		/// <summary>
		/// The 3D B-Rep.
		/// </summary>
		r3_shell,
		/// <summary>
		/// The 3D sphere.
		/// </summary>
		r3_sphere,
		/// <summary>
		/// The 3D cable pull segment of a path.
		/// </summary>
		r3_splice,
		/// <summary>
		/// The 3D fixing point of spider mount.
		/// </summary>
		r3_spin,
		/// <summary>
		/// The 3D fixing point of a fixed spider mount.
		/// </summary>
		r3_fspin,
		/// <summary>
		/// The 3D support (old version - DEPRECATED IN 2.0.1)..
		/// </summary>
		r3_support,
		/// <summary>
		/// The 3D support plane.
		/// </summary>
		r3_suppplane,
		/// <summary>
		/// The 3D text.
		/// </summary>
		r3_text,
		/// <summary>
		/// The 3D tie.
		/// </summary>
		r3_tie,
		/// <summary>
		/// The 3D filler tie.
		/// </summary>
		r3_tieF,
		/// <summary>
		/// The 3D torus.
		/// </summary>
		r3_torus,
		/// <summary>
		/// The 3D tube.
		/// </summary>
		r3_tube,
		/// <summary>
		/// The 3D wire label.
		/// </summary>
		r3_wlabel,
		/// <summary>
		/// The 3D wire label filler.
		/// </summary>
		r3_wlabelF,
		/// <summary>
		/// The 3D wedge.
		/// </summary>
		r3_wedge,
		/// <summary>
		/// Not used.
		/// </summary>
		r_base,
		/// <summary>
		/// Not used.
		/// </summary>
		r_image,
		/// <summary>
		/// Not used.
		/// </summary>
		r_imagebgnd2,
		/// <summary>
		/// Not used.
		/// </summary>
		r_imagebgnd3,
		/// <summary>
		/// Not used.
		/// </summary>
		r_ivs,
		/// <summary>
		/// The 2D bundle annotation.
		/// </summary>
		r2_bannotation,
		/// <summary>
		/// The 2D bundle table (BOM).
		/// </summary>
		r2_bomtable,
		/// <summary>
		/// The 2D bundle.
		/// </summary>
		r2_bundle,
		/// <summary>
		/// The 2D cable (harness).
		/// </summary>
		r2_cable,
		/// <summary>
		/// The 2D cable (single).
		/// </summary>
		r2_cable_i,
		/// <summary>
		/// The 2D cable (splice).
		/// </summary>
		r2_cable_s,
		/// <summary>
		/// The 2D cable (tie).
		/// </summary>
		r2_cable_t,
		/// <summary>
		/// The 2D connector table.
		/// </summary>
		r2_connectortable,
		/// <summary>
		/// The 2D cpath table.
		/// </summary>
		r2_cpathtable,
		/// <summary>
		/// The 2D connection point.
		/// </summary>
		r2_cp,
		/// <summary>
		/// The 2D custom point.
		/// </summary>
		r2_custompt,
		/// <summary>
		/// The 2D fanin.
		/// </summary>
		r2_fanin,
		/// <summary>
		/// The 2D fanin wire.
		/// </summary>
		r2_faninwire,
		/// <summary>
		/// The 2D cable (fan).
		/// </summary>
		r2_cable_f,
		/// <summary>
		/// The 2D flat point.
		/// </summary>
		r2_flatpt,
		/// <summary>
		/// Not used. 
		/// </summary>
		r2_harness,
		/// <summary>
		/// The 2D spice path segment.
		/// </summary>
		r2_hsegment,
		/// <summary>
		/// The 2D rastr image (legacy - TEMP USED FOR COORDNET).
		/// </summary>
		r2_img,
		/// <summary>
		/// The 2D nail label.
		/// </summary>
		r2_dlabel,
		/// <summary>
		/// The 2D nail label filler.
		/// </summary>
		r2_fdlabel,
		/// <summary>
		/// Not used.
		/// </summary>
		r2_dlocalgrid,
		/// <summary>
		/// Not used.
		/// </summary>
		r2_slocalgrid,
		/// <summary>
		/// The 2D nail.
		/// </summary>
		r2_nail,
		/// <summary>
		/// The 2D pin (layout).
		/// </summary>
		r2_pin,
		/// <summary>
		/// The 2D pin (layout item).
		/// </summary>
		r2_pinitem,
		/// <summary>
		/// The 2D rastr image.
		/// </summary>
		r2_rastr,
		/// <summary>
		/// The 2D single root symbol.
		/// </summary>
		r2_rootsy,
		/// <summary>
		/// The 2D single root text.
		/// </summary>
		r2_rootst,
		/// <summary>
		/// The 2D path shreds.
		/// </summary>
		r2_seghatch,
		/// <summary>
		/// The 2D shrink path segment.
		/// </summary>
		r2_shrhsegment,
		/// <summary>
		/// The 2D shrink.
		/// </summary>
		r2_shrink,
		/// <summary>
		/// The 2D splice.
		/// </summary>
		r2_splice,
		/// <summary>
		/// The 2D splice spider.
		/// </summary>
		r2_splicespider,
		/// <summary>
		/// The 2D splice table.
		/// </summary>
		r2_splicetable,
		/// <summary>
		/// The 2D tie.
		/// </summary>
		r2_tie,
		/// <summary>
		/// The 2D tie.
		/// </summary>
		r2_ftie,
		/// <summary>
		/// The 2D single wire.
		/// </summary>
		r2_wire,
		/// <summary>
		/// The 2D wire contour.
		/// </summary>
		r2_wireContour,
		/// <summary>
		/// The 2D wire polygon segment.
		/// </summary>
		r2_wirePolygonSegment,
		/// <summary>
		/// The 2D wire run table.
		/// </summary>
		r2_wireruntable,
		/// <summary>
		/// The 2D wire path segment.
		/// </summary>
		r2_wsegment,
		/// <summary>
		/// Not used.
		/// </summary>
		r3_ActDim,
		/// <summary>
		/// Not used.
		/// </summary>
		r3_vectorSmbl,
		/// <summary>
		/// The 3D keypoint.
		/// </summary>
		r_keypoint,
		/// <summary>
		/// The 3D rectangular grid.
		/// </summary>
		r3_rectGrid,
		/// <summary>
		/// The 3D polar grid.
		/// </summary>
		r3_radGrid,
		/// <summary>
		/// The 3D fill path strip.
		/// </summary>
		r3_fpathStrip,
		/// <summary>
		/// The 3D hidden line.
		/// </summary>
		r3_fpathHL,
		/// <summary>
		/// The 3D subsymbol (3D graphic).
		/// </summary>
		r3_isubsym_G,
		/// <summary>
		/// Not used.
		/// </summary>
		r3_isubsym_T,
		/// <summary>
		/// Not used.
		/// </summary>
		r3_isubsym_D,
		/// <summary>
		/// The 3D cable connecting line.
		/// </summary>
		r3_pcLines,
		/// <summary>
		/// The 3D fill plane (TIE in 2.0.2).
		/// </summary>
		r3_frplane ,
		/// <summary>
		/// The 3D transfer symbol (on workspace only).
		/// </summary>
		r3_transf_impl ,
		/// <summary>
		/// The 3D handle (on workspace only).
		/// </summary>
		r3_handle ,
		/// <summary>
		/// The 3D box handle (IWorkspace only, legacy).
		/// </summary>
		r3_boxhandle ,
		/// <summary>
		/// The 3D main handle (IWorkspace only).
		/// </summary>
		r3_mainhandle ,
		/// <summary>
		/// The 3D mounting point (on workspace in 2.0.2).
		/// </summary>
		r3_mountingpoint ,
		/// <summary>
		/// The 3D endpoint hemisphere (on workspace in 2.0.2).
		/// </summary>
		r3_endpointhemispherelib,
		/// <summary>
		/// The 2D accessorytable.
		/// </summary>
		r2_accessorytable,
		/// <summary>
		/// The 2D partaccessorytable.
		/// </summary>
		r2_partaccessorytable,
		/// <summary>
		/// The plain base renderable (a node without a renderable type of its own).
		/// </summary>
		BaseRenderable = None
	}
}
